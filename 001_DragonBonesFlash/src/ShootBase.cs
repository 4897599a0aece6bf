using UnityEngine;

public class ShootBase : MonoBehaviour
{
}
