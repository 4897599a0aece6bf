using UnityEngine;

public class XMaleBossShotgun : MonoBehaviour
{
}
