using UnityEngine;

public class EddieShoot : ShootBase
{
}
