using UnityEngine;

public class SniperShoot : ShootBase
{
}
