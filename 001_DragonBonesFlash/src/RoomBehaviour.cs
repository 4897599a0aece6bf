using UnityEngine;

public class RoomBehaviour : MonoBehaviour
{
}
