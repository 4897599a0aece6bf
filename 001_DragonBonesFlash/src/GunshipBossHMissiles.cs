using UnityEngine;

public class GunshipBossHMissiles : MonoBehaviour
{
}
