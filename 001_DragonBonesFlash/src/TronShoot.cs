using UnityEngine;

public class TronShoot : ShootBase
{
}
