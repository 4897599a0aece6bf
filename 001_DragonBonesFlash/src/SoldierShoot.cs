using UnityEngine;

public class SoldierShoot : ShootBase
{
}
