using UnityEngine;

public class BossDeathDrops : MonoBehaviour
{
}
