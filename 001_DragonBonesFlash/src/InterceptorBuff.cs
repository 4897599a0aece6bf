using UnityEngine;

public class InterceptorBuff : BuffBase
{
}
