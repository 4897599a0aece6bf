/*
 * Configures a ShootBase gun for the hunter boss. Awake fills in firing parameters and two shot
 * origins before base.Awake, preloadVirtual loads the bullet animator and sounds, and modifyBullet
 * restyles each spawned bullet. Firing runs only while _isActive is set, which starts true.
 * Activate toggles it, Unclamp removes the aim clamp, and hits knock the unit back.
 */
using UnityEngine;

public class HunterBossGuns : ShootBase
{
	public void Activate(bool active)
	{
		// Resetting cooldown, burst and rate makes each reactivation start a fresh firing cycle
		// instead of resuming mid-burst.
		_isActive = active;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}

	private bool _isActive = true;
	private Sprite _spriteBullet;
	private Object _particleShoot;

	protected override void preloadVirtual()
	{
		_spriteBullet	= null;
		_bulletAnimator	= AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		_fireAudio		= (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio		= (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot	= AssetManager.Instance.Load("Particles/EnemyShoot");

		// Before the game starts, a throwaway copy of the shoot particle is spawned with its
		// AudioSource removed, so it makes no sound. It is destroyed after 0.016 s.
		if(!GameManager.Instance.GameStarted)
		{
			GameObject tempPTx = (GameObject)Instantiate(_particleShoot);
			Destroy(tempPTx.GetComponent<AudioSource>());
			Destroy(tempPTx, 0.016f);
		}
	}

	// Use this for initialization
	void Awake ()
	{
		FireRate			= 0.3f;
		Burst				= 3;
		Cooldown			= 3;
		BulletLife			= 3;
		BulletSpeed			= 7;
		BulletHoming		= 0;
		BulletRecoil		= 3;
		BulletIntercept		= false;
		TargetRange			= 60;
		TargetArc			= 180;
		Damage				= 4;

		// Multishots and Multidelays are paired by index: here two extra shots, after 0.016 s and
		// 0.2 s.
		Multishots.Add(0);
		Multidelays.Add(0.016f);

		Multishots.Add(0);
		Multidelays.Add(0.2f);
		
		ShotOrigin.Add(new Vector3(1.5f,  -1.5f,  0));
		ShotOrigin.Add(new Vector3(2.7f,  -1.5f,  0));

		base.Awake();

		// These are set after base.Awake, so they replace any values base.Awake assigns.
		_shotDelay 			= 0.33f;
		_shotClampAngle 	= 5.0f;
		_shotClampArc 		= 5.0f;
	}

	// Use this for initialization
	void Start ()
	{
		base.Start();
		// Removing before adding leaves one subscription even if base.Start already registered the
		// same handler.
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
		// Rotates the bullet a quarter turn clockwise; SpriteAngle -90 records the same turn.
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		Bullet b 							= bullet.GetComponent<Bullet>();
		b.SpriteAngle						= -90f;
		// The sprite is null, so the animator provides all of the bullet's visuals.
		b.SprRenderer.sprite				= _spriteBullet;
		b.Anim.enabled						= true;
		b.Anim.runtimeAnimatorController	= _bulletAnimator;
		b.ParticleSmoke.Stop();
		b.ParticleSmoke.Clear();
		b.ParticleTrail.Stop();
		b.ParticleTrail.Clear();
		GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		bullet.AddComponent<FlashSpriteColor>();
		PlayShootAnimator("Guns");
	}


	public override void EntityOnHealthDamage(Bullet bullet)
	{
	}

	public void Unclamp()
	{
		_shotClampAngle = 0;
		_shotClampArc = 0;
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 4.0f, 4.0f, 0.3f);
	}
}
