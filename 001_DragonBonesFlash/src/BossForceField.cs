using UnityEngine;

public class BossForceField : MonoBehaviour
{
}
