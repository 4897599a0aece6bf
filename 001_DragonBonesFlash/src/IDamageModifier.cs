using UnityEngine;

// A component that changes the damage its Entity takes: Entity.TakeDamage passes the damage
// through each one in turn
public interface IDamageModifier
{
	int ModifyDamage(int damage, Bullet bullet);
}
