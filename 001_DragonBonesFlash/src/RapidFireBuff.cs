using UnityEngine;

public class RapidFireBuff : BuffBase
{
}
