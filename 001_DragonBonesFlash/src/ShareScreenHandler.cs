using UnityEngine;

public class ShareScreenHandler : MonoBehaviour
{
}
