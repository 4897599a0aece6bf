using UnityEngine;

public class ObstacleMove : MonoBehaviour
{
}
