using UnityEngine;

// DESC: Power-up: the owner's bullets hit enemy bullets too for a while
public class InterceptorBuff : BuffBase
{
	private ShootBase _weapon;
	private bool _wasIntercept;

	void Start()
	{
		_weapon = GetComponent<ShootBase>();
		if (_weapon != null)
		{
			// A buff already running holds the weapon's own value
			InterceptorBuff first = GetComponent<InterceptorBuff>();
			_wasIntercept = first != this ? first._wasIntercept : _weapon.BulletIntercept;
			_weapon.BulletIntercept = true;
		}
		DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_interceptor");
		Apply(gameObject, gameObject, 10f);
	}

	// Interception ends with the last interceptor buff
	void OnDestroy()
	{
		if (_weapon == null) return;
		foreach (InterceptorBuff other in GetComponents<InterceptorBuff>())
		{
			if (other != this && other._duration > 0) return;
		}
		_weapon.BulletIntercept = _wasIntercept;
	}

	void Update()
	{
		if (_duration <= 0) Destroy(this);
	}
}
