using UnityEngine;

public class Sequence
{
}
