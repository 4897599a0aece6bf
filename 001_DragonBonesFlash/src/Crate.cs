using UnityEngine;

/**
 * Optional class for crate
 */
public class Crate : MonoBehaviour
{
}
