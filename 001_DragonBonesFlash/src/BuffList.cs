using UnityEngine;

public class BuffList : MonoBehaviour
{
}
