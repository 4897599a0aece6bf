/*
 * Homing missile launcher for the hunter boss. It is a ShootBase subclass that starts inactive and
 * fires only after Activate(true). Awake sets slower, homing, higher-damage parameters and four
 * multishot entries that alternate between two origins. modifyBullet swaps in the missile sprite
 * and animator, thickens the smoke trail, shrinks the bullet and resizes its collider. Minimize
 * removes one multishot entry and drops Burst to 1.
 */
using UnityEngine;

public class HunterBossHMissiles : ShootBase
{
	private Sprite _spriteBullet;
	private Object _particleShoot;

	protected override void preloadVirtual()
	{
		_spriteBullet	= GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_missile_big");
		_fireAudio		= (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
		_hitAudio		= (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
		_particleShoot	= AssetManager.Instance.Load("Particles/EnemyShoot");
		_bulletAnimator	= AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_missile/boss_missile");

		if(!GameManager.Instance.GameStarted)
		{
			GameObject tempPTx = (GameObject)Instantiate(_particleShoot);
			Destroy(tempPTx.GetComponent<AudioSource>());
			Destroy(tempPTx, 0.016f);
		}
	}

	/// <summary>
	/// Unlike the guns, missiles start switched off.
	/// </summary>
	private bool _isActive = false;
	public void Activate(bool active)
	{
		// Cooldown, burst and rate are reset so that enabling starts a full cycle.
		_isActive = active;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}

	// Use this for initialization
	void Awake ()
	{
		FireRate			= 1.5f;
		Burst				= 2;
		Cooldown			= 2;
		BulletLife			= 3;
		BulletSpeed			= 5.5f;
		BulletHoming		= 0.6f;
		BulletRecoil		= 45;
		BulletIntercept		= false;
		TargetRange			= 30;
		TargetArc			= 120;
		Damage				= 10;

		// There are four shots: the first after 0.016 s and the next three 0.1 s apart. They pair
		// by index with the origins below, which alternate x = 0.5 and x = 2.5.
		Multishots.Add(0);
		Multidelays.Add(0.016f);

		Multishots.Add(0);
		Multidelays.Add(0.1f);

		Multishots.Add(0);
		Multidelays.Add(0.1f);

		Multishots.Add(0);
		Multidelays.Add(0.1f);

		ShotOrigin.Add(new Vector3(0.5f,  -0.8f,  0));
		ShotOrigin.Add(new Vector3(2.5f,  -0.8f,  0));
		ShotOrigin.Add(new Vector3(0.5f,  -0.8f,  0));
		ShotOrigin.Add(new Vector3(2.5f,  -0.8f,  0));

		base.Awake();
		// Only the shot delay is changed after base.Awake; the aim clamp keeps whatever the base
		// class set.
		_shotDelay 			= 0.016f;
	}

	// Use this for initialization
	void Start ()
	{
		base.Start();
		gameObject.GetComponent<Entity>().EntityOnHealthDamage -= EntityOnHealthDamage;
		gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void FixedUpdate()
	{
		if(_isActive)
			base.FixedUpdate();
	}

	public override void OnBeforeShoot(Vector3 origin)
	{
		PlayShootAnimator("Missiles");
	}

	public override void OnBeforeMulti(Vector3 origin)
	{
		float shootFromX = transform.position.x + _spriteOffset.x;
		float shootFromY = transform.position.y + _spriteOffset.y;

		Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
		float targetX = _currentTarget.transform.position.x + offset.x;
		float targetY = _currentTarget.transform.position.y + offset.y;

		float angleToTarget = Mathf.Atan2(targetY - shootFromY, targetX - shootFromX);

		shootFromX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angleToTarget));
		shootFromY = _spriteOffset.y + origin.y;
	}

	protected override void modifyBullet(GameObject bullet)
	{
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		Bullet b 							= bullet.GetComponent<Bullet>();
		b.SpriteAngle						= -90f;
		b.SprRenderer.sprite				= _spriteBullet;
		b.Anim.enabled						= true;
		b.Anim.runtimeAnimatorController	= _bulletAnimator;

		ParticleSystem smoke    	= b.ParticleSmoke;
		ParticleSystem.EmissionModule	em	= smoke.emission;
		// Smoke emits 8 particles per second with larger, longer-lived particles, giving a heavier
		// trail than the base bullet.
		em.rate							= new ParticleSystem.MinMaxCurve(8);
		smoke.startLifetime			= 1.25f;
		smoke.startSize				= 1.25f;


		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		GOMacros.SetScale(bullet, 0.7f, 0.8f, 0.8f);
		BoxCollider2D col		= bullet.GetComponent<BoxCollider2D>();
		// Collider size is in local units and scales with the transform. Under a unit-scale parent
		// this is about 1.86 × 0.56 world units.
		col.size				= new Vector2(2.65f, 0.7f);
	}

	public override void EntityOnHealthDamage(Bullet bullet)
	{
	}

	public void Minimize()
	{
		// Unlike Activate, this turns firing on without resetting the cooldown or burst counters.
		_isActive = true;

		Burst = 1;
		Cooldown = 2;
		// Index 1 is removed from all three lists so they stay aligned. From four entries, one
		// call leaves delays 0.016/0.1/0.1 and origins 0.5/0.5/2.5. With fewer than two entries,
		// RemoveAt(1) throws.
		Multishots.RemoveAt(1);
		Multidelays.RemoveAt(1);
		ShotOrigin.RemoveAt(1);
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 4.0f, 4.0f, 0.3f);
	}
}
