using UnityEngine;

public class AndroidBackButtonPopup : MonoBehaviour
{
}
