using UnityEngine;

// DESC: Runs GameEventManager's coroutines; it lives on an object kept across scenes
public class GameEventRoutine : MonoBehaviour
{
}
