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
			_wasIntercept = _weapon.BulletIntercept;
			_weapon.BulletIntercept = true;
		}
		DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_interceptor");
		Apply(gameObject, gameObject, 10f);
	}

	void OnDestroy()
	{
		if (_weapon != null) _weapon.BulletIntercept = _wasIntercept;
	}

	void Update()
	{
		if (_duration <= 0) Destroy(this);
	}
}
