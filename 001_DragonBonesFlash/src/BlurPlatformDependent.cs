/*
 * A MonoBehaviour whose Start does nothing.
 */
using UnityEngine;

public class BlurPlatformDependent : MonoBehaviour
{
    void Start()
    {
    }
}
