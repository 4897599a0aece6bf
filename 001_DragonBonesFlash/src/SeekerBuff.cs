using UnityEngine;

public class SeekerBuff : BuffBase
{
}
