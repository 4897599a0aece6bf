using UnityEngine;

public class LifebarScript : MonoBehaviour
{
}
