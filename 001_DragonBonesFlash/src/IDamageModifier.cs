using UnityEngine;

public interface IDamageModifier
{
}
