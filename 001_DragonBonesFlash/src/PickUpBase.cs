using UnityEngine;

public class PickUpBase : MonoBehaviour
{
}
