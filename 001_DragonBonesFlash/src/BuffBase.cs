using UnityEngine;

public class BuffBase
{
}
