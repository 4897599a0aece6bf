using UnityEngine;

public class EnergyGunShoot : ShootBase
{
}
