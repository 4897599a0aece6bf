/*
 * The gunship boss's main guns, which fire from two mirrored muzzles below the hull. Awake sets
 * the firing stats that ShootBase runs on. FixedUpdate hands each physics step to the base only
 * while the gun is active, and Activate is how the boss's phases switch it on or off. Before each
 * multishot, OnBeforeMulti plays a muzzle flash at the side facing the target. modifyBullet then
 * gives each bullet its animated look and sound.
 */
using UnityEngine;

// The gunship boss's guns: bursts aimed down at the player while its phase has them active
public class GunshipBossGuns : ShootBase
{
	public void Activate(bool active)
	{
		// Switching the gun on or off also resets its cooldown, burst count and rate, so the next
		// burst starts from a fresh cooldown.
		_isActive = active;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}

	/// <summary>
	/// Starts true, so the guns fire from the start until a phase turns them off.
	/// </summary>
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

		// Before the game starts, a muzzle particle is spawned without its AudioSource and
		// destroyed after 0.016 s.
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
		FireRate			= 0.25f;
		Burst				= 4;
		Cooldown			= 2;
		BulletLife			= 3;
		BulletSpeed			= 7;
		BulletHoming		= 0;
		BulletRecoil		= 6;
		BulletIntercept		= false;
		TargetRange			= 60;
		TargetArc			= 360;
		Damage				= 5;

		// Multishots and Multidelays pair by index: one extra shot at -10 after 0.016 s, another
		// at +10 after 0.1 s.
		Multishots.Add(-10);
		Multidelays.Add(0.016f);

		Multishots.Add(10);
		Multidelays.Add(0.1f);

		ShotOrigin.Add(new Vector3(-1.5f,  -1.2f,  0));
		ShotOrigin.Add(new Vector3(1.5f,  -1.2f,  0));

		base.Awake();

		_shotDelay 			= 0.2f;
	}

	// Use this for initialization
	void Start ()
	{
		base.Start();
		// Removing the handler before adding it keeps a single subscription if Start runs again.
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

	public override void OnBeforeMulti(Vector3 origin)
	{
		float shootFromX = transform.position.x + _spriteOffset.x;
		float shootFromY = transform.position.y + _spriteOffset.y;

		Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
		float targetX = _currentTarget.transform.position.x + offset.x;
		float targetY = _currentTarget.transform.position.y + offset.y;

		float angleToTarget = Mathf.Atan2(targetY - shootFromY, targetX - shootFromX);

		// Sign(cos) is +1 when the target is right of the boss and -1 when it is left, so the
		// muzzle x mirrors. For example, origin x -1.5 becomes +1.5 for a target on the left.
		shootFromX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angleToTarget));
		shootFromY = _spriteOffset.y + origin.y;

		GameObject tempPTx = Instantiate(_particleShoot) as GameObject;
		tempPTx.transform.SetParent(gameObject.transform);
		tempPTx.transform.localPosition = new Vector3(shootFromX, shootFromY);
		tempPTx.name = "EnemyShootParticle";
		ParticleSystem p = tempPTx.GetComponent<ParticleSystem>();
		p.Play();
		p.GetComponent<Renderer>().sortingLayerName = "Animations";
		tempPTx.AddComponent<ParticleAutoDestroy>();
	}

	protected override void modifyBullet(GameObject bullet)
	{
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		Bullet b 							= bullet.GetComponent<Bullet>();
		b.SpriteAngle						= -90f;
		// _spriteBullet is null here, so the animator alone draws the bullet.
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
	}


	public override void EntityOnHealthDamage(Bullet bullet)
	{
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 4.0f, 4.0f, 0.3f);
	}
}
