using UnityEngine;

public class EnemyLocator : MonoBehaviour
{
}
