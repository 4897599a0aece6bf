using UnityEngine;

public class HunterBossPhases : MonoBehaviour
{
}
