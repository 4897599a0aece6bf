using UnityEngine;

public class ShotgunShoot : ShootBase
{
}
