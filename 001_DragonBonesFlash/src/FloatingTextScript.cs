using UnityEngine;

public class FloatingTextScript : MonoBehaviour
{
}
