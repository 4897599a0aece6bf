/*
 * Sets up ShootBase as a short-range spread of three pellets. Awake fixes the stats and the saved
 * upgrades that change the weapon's shape, all before base.Awake runs. Start adds the level-scaled
 * bonuses after base.Start has loaded assets and begun targeting. The base calls modifyBullet once
 * per pellet, so the sound, sprite state and glow setup there repeat three times per shot.
 * OnUnitHit spawns the impact effect, can splash damage onto neighbours through explosion, and
 * then knocks the hit unit back.
 */
using UnityEngine;

// For Tank class-type units: a short-range spread of pellets
public class ShotgunShoot : ShootBase
{
	// Init-specific
	private Object _particleHit = null;
	private Object _particleBlast = null;

	// Use this for loading assets that don't need instantiation.
	protected override void preloadVirtual()
	{
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_yellow/Missile_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");

		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		_particleBlast = AssetManager.Instance.Load("YellowExplosion");

		// Before the game starts, one impact is created with its AudioSource removed and destroyed
		// after 0.016 s, so this warm-up makes no sound.
		if (!GameManager.Instance.GameStarted) {
			GameObject i_hitObj = (GameObject)GameObject.Instantiate(_particleHit);
			Destroy(i_hitObj.GetComponent<AudioSource>());
			Destroy(i_hitObj, 0.016f);
		}
	}


	void Awake ()
	{
		FireRate		= 0.5f;
		Burst			= 1;
		Cooldown		= 1.2f;
		BulletLife		= 0.45f;
		BulletSpeed		= 12f;
		BulletHoming	= 0f;
		// spawnBullet halves the recoil, so each pellet strays up to ±4 degrees on top of its
		// multishot angle.
		BulletRecoil	= 8f;
		BulletHP		= 1;
		BulletIntercept = false;
		TargetRange		= 4.5f;
		TargetArc		= 120;
		Damage			= 2;

		// three pellets, each from the barrel
		Multishots.Add(-12f);
		Multishots.Add(0f);
		Multishots.Add(12f);
		// There is one origin per pellet, all at the same muzzle. spawnBullet flips its x by the
		// facing side.
		ShotOrigin.Add(new Vector3(0.7f, -0.7f, 0f));
		ShotOrigin.Add(new Vector3(0.7f, -0.7f, 0f));
		ShotOrigin.Add(new Vector3(0.7f, -0.7f, 0f));

		// With 2 HP a pellet survives one OnDestHit or OnDoodHit, since each of those base hooks
		// takes 1 HP.
		if (SaveManager.Instance.GetUpgradeForUnit(3, 0) > 0)
		{
			BulletHP = 2;
		}

		if (SaveManager.Instance.GetUpgradeForUnit(3, 1) > 0)
		{
			// findTarget now also accepts enemy bullets as targets.
			BulletIntercept = true;
		}

		// Multishots is already filled, so base.Awake adds no default 0. That leaves exactly three
		// pellets, and with no Multidelays they all spawn in the same frame. base.Awake also
		// resets _shotDelay and the clamps, so _shotDelay is set again after it.
		base.Awake();
		_shotDelay = 0.016f;
	}


	// Use this for initialization
	void Start ()
	{
		// base.Start runs first. TotalDamage reads Damage at each spawn, so the bonus below still
		// applies to every shot.
		base.Start();

		Entity i_entity = GetComponent<Entity>();
		if (SaveManager.Instance.GetUpgradeForUnit(3, 3) > 0)
		{
			i_entity.shield_regen += 1;
		}
		// Each upgrade level adds 1 damage, so level 2 turns the base 2 into 4. Health and shield
		// gain 3 per level.
		Damage 			+= 1 * SaveManager.Instance.GetUpgradeForUnit(3, 4);
		i_entity.health += 3 * SaveManager.Instance.GetUpgradeForUnit(3, 5);
		i_entity.shield += 3 * SaveManager.Instance.GetUpgradeForUnit(3, 6);

		// Set to reset stats
		i_entity.ResetEntity();
	}

	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate ()
	{
		// Forwards to the base so the cooldown tick and the fire check still run each physics
		// step.
		base.FixedUpdate();
	}


	// modifyBullet
	// This modifies the bullet for Tank class-type units
	protected override void modifyBullet(GameObject bullet)
	{
		// This runs once per pellet, so a shot plays the rifle sound three times at volume 0.3.
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.3f);

		// Undoes the PA90 turn that spawnBullet adds, leaving the pellet along its flight angle.
		// SpriteAngle records the -90.
		bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90);
		Bullet bulletComp 	= bullet.GetComponent<Bullet>();
		bulletComp.SpriteAngle 					= -90f;
		bulletComp.Anim.enabled					= true;
		bulletComp.Anim.runtimeAnimatorController = _bulletAnimator;

		// Smoke and trail are both stopped and cleared, so pellets fly without either.
		bulletComp.ParticleSmoke.Stop();
		bulletComp.ParticleSmoke.Clear();
		bulletComp.ParticleTrail.Stop();
		bulletComp.ParticleTrail.Clear();

		// Shoot animation is set here
		gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");

		GameObject i_bulletGlowObj = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(i_bulletGlowObj, 255, 200, 0, 128);
		GOMacros.SetScale(i_bulletGlowObj, 0.5f, 0.5f, 1f);

		GOMacros.SetScale(bullet, 0.8f, 0.8f, 0.8f);
	}


	// OnUnitHit
	// This is called when a projectile is going to be destroyed from hitting the "Unit" target.
	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		// Instantiate impact particle
		GameObject i_destroyParticle = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		// Parented under GameStage, so the effect stays at the hit point instead of moving with
		// the pellet. ParticleAutoDestroy removes it later.
		i_destroyParticle.transform.SetParent(GameObject.Find("GameStage").transform);
		i_destroyParticle.name = "BulletDestroyParticle";
		ParticleSystem i_particle = i_destroyParticle.GetComponent<ParticleSystem>();

		// ModifyImpact runs before Play, so the size, material and tile grid apply from the first
		// frame.
		ModifyImpact(i_particle);

		i_particle.Play();
		i_particle.GetComponent<Renderer>().sortingLayerName = "Animations";

		i_destroyParticle.AddComponent<ParticleAutoDestroy>();

		// Pellets burst on the hit unit's neighbours
		if (SaveManager.Instance.GetUpgradeForUnit(3, 2) > 0)
		{
			// The splash reaches only neighbours. The hit unit takes the bullet's own damage once
			// this hook returns.
			explosion(bullet, unit);
		}

		// Pushes the unit away from the pellet, 5 sideways and 4 up, for 0.1 s before the unit's
		// own control resumes.
		DoKnockback(bullet.gameObject, unit, 5f, 4f, 0.1f);
	}


	public override void OnBulletTimeout(Bullet bullet)
	{
		// On timeout the particle is detached and the pellet hidden.
		bullet.DetachParticle();
		GOMacros.SetVisible(bullet.gameObject, false);
	}


	// ModifyImpact
	// This function is used to alter the impact particle
	public override void ModifyImpact(ParticleSystem particle)
	{
		particle.startSize = 2f;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

		var i_tsam 			= particle.textureSheetAnimation;
		i_tsam.numTilesX 	= 3;
		i_tsam.numTilesY 	= 2;
	}


	private void explosion(Bullet bullet, GameObject unit)
	{
		// Collects every target-layer collider within 1.5 units of the pellet.
		Collider2D[] i_unitList = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), 1.5f, TargetFunctions.getTargetMask(gameObject));

		foreach (Collider2D i_g in i_unitList)
		{
			Entity i_entity = i_g.GetComponent<Entity>();
			// Skips the unit hit directly, colliders without an Entity, and entities at 0 health.
			// Every other neighbour takes the pellet's full Damage, not a reduced share.
			if (i_g.gameObject != unit && i_entity != null && i_entity.GetHealth() > 0)
			{
				i_entity.TakeDamage(bullet.Damage, bullet, gameObject);
				DoKnockback(bullet.gameObject, i_g.gameObject, 3f, 3f, 0.1f);
			}
		}

		// The blast is not parented. It is scaled to 0.75 and destroyed after 3 s.
		GameObject i_blastObj = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
		i_blastObj.name = "EnergyBlastParticle";
		GOMacros.SetScale(i_blastObj, 0.75f, 0.75f, 0.75f);
		Destroy(i_blastObj, 3f);
	}
}
