using UnityEngine;

public class ReticleAnimations : MonoBehaviour
{
}
