using UnityEngine;

// DESC: A timed (or, with a duration below zero, lasting) bonus on a unit, listed in its BuffList
public class BuffBase : MonoBehaviour
{
	public Sprite DisplayIcon;
	public string DisplayText = "";
	public string GenericName = "";
	public int GenericBonus = 0;

	protected GameObject _target;
	protected GameObject _source;
	protected float _duration = -1;
	protected float _health = 0;
	protected float _shield = 0;

	public float Health { get { return _health; } }
	public float Shield { get { return _shield; } }

	public void AddHealth(float health, float shield, GameObject source)
	{
		_health += health;
		_shield += shield;
		if (source != null) _source = source;
	}

	public void Apply(GameObject target, GameObject source, float duration)
	{
		_target = target;
		_source = source;
		_duration = duration;
		BuffList list = target.GetComponent<BuffList>();
		if (list == null) list = target.AddComponent<BuffList>();
		if (!list._list.Contains(this)) list._list.Add(this);
	}

	// Called by the list once a frame; returns false when the buff has run out
	public bool Tick(float dt)
	{
		if (_duration < 0) return true;
		_duration -= dt;
		return _duration > 0;
	}
}
