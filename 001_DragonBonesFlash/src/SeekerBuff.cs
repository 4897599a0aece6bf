using UnityEngine;

// DESC: Power-up: the owner's bullets home in on their target for a while
public class SeekerBuff : BuffBase
{
	private ShootBase _weapon;
	private const float HOMING = 6f;

	void Start()
	{
		_weapon = GetComponent<ShootBase>();
		if (_weapon != null) _weapon.BulletHoming += HOMING;
		DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_seeker");
		Apply(gameObject, gameObject, 10f);
	}

	void OnDestroy()
	{
		if (_weapon != null) _weapon.BulletHoming -= HOMING;
	}

	void Update()
	{
		if (_duration <= 0) Destroy(this);
	}
}
