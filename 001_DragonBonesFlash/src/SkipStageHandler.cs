using UnityEngine;

public class SkipStageHandler : MonoBehaviour
{
}
