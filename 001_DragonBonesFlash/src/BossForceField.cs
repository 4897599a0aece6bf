using UnityEngine;

// Shields a boss for a while after each phase change: no damage reaches it while the field is up
public class BossForceField : MonoBehaviour, IDamageModifier
{
	public float Duration = 3f;

	private float _timeLeft = 0f;

	// Update is called once per frame
	void Update ()
	{
		if(_timeLeft > 0)
		{
			_timeLeft -= Time.deltaTime;
		}
	}

	public void Activate(bool b)
	{
		_timeLeft = b ? Duration : 0;
	}

	public int ModifyDamage(int damage, Bullet bullet)
	{
		return _timeLeft > 0 ? 0 : damage;
	}
}
