using UnityEngine;

public class CrystalShoot : ShootBase
{
}
