using UnityEngine;

public class GunshipBossGuns : MonoBehaviour
{
}
