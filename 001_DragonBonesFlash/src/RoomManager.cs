using UnityEngine;

public class RoomManager : MonoBehaviour
{
}
