using UnityEngine;

public class BossLifeHandler : MonoBehaviour
{
}
