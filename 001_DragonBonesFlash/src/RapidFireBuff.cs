using UnityEngine;

// DESC: Power-up: halves the time between the owner's shots for a while
public class RapidFireBuff : BuffBase
{
	private ShootBase _weapon;

	void Start()
	{
		_weapon = GetComponent<ShootBase>();
		if (_weapon != null) _weapon.FireRate *= 0.5f;
		DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_rapid");
		Apply(gameObject, gameObject, 10f);
	}

	void OnDestroy()
	{
		if (_weapon != null) _weapon.FireRate *= 2f;
	}

	void Update()
	{
		if (_duration <= 0) Destroy(this);
	}
}
