using UnityEngine;

public class GameEventRoutine : MonoBehaviour
{
}
