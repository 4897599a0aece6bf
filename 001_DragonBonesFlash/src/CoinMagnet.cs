using UnityEngine;

public class CoinMagnet : MonoBehaviour
{
}
