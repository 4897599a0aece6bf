/*
 * Sets the energy gun's base shot stats in Awake. Every upgrade of unit 5 is applied in Start,
 * followed by ResetEntity. Shots are cyan energy balls. Each unit hit spawns an impact. Upgrade
 * path 0 adds a 2-radius burst that damages the other targets nearby.
 */
using UnityEngine;

// For Energy class-type units: energy balls that can burst on impact
public class EnergyGunShoot : ShootBase
{
	// Init-specific
	private Object _particleHit = null;
	private Object _particleBlast = null;

	// Use this for loading assets that don't need instantiation.
	protected override void preloadVirtual()
	{
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_energy_impact");

		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		_particleBlast = AssetManager.Instance.Load("YellowExplosion");

		// Before the game starts, one impact is spawned without its AudioSource and destroyed
		// after 0.016 s.
		if (!GameManager.Instance.GameStarted) {
			GameObject i_hitObj = (GameObject)GameObject.Instantiate(_particleHit);
			Destroy(i_hitObj.GetComponent<AudioSource>());
			Destroy(i_hitObj, 0.016f);
		}
	}


	void Awake ()
	{
		FireRate		= 0.5f;
		Burst			= 2;
		Cooldown		= 1.5f;
		BulletLife		= 1.5f;
		BulletSpeed		= 8f;
		BulletHoming	= 0f;
		// With a BulletHP of 1, a shot ends on its first unit hit.
		BulletHP		= 1;
		BulletIntercept = false;
		TargetRange		= 6f;
		TargetArc		= 120;
		Damage			= 3;
		ShotOrigin.Add(new Vector3(0.6f, -0.5f, 0f));

		base.Awake();
		_shotDelay = 0.016f;
	}


	// Use this for initialization
	void Start ()
	{
		base.Start();

		Entity i_entity = GetComponent<Entity>();
		// Path 1 adds shield regeneration; path 2 is a one-off +3 damage.
		if (SaveManager.Instance.GetUpgradeForUnit(5, 1) > 0)
		{
			i_entity.shield_regen += 1;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(5, 2) > 0)
		{
			Damage += 3;
		}
		i_entity.shield 	+= 3 * SaveManager.Instance.GetUpgradeForUnit(5, 3);
		// For example, base 3 damage plus path 2 and path 4 at level 2 gives 3 + 3 + 4 = 10.
		Damage 				+= 2 * SaveManager.Instance.GetUpgradeForUnit(5, 4);
		i_entity.health 	+= 3 * SaveManager.Instance.GetUpgradeForUnit(5, 5);
		TargetRange 		+= 1 * SaveManager.Instance.GetUpgradeForUnit(5, 6);

		// Set to reset stats
		i_entity.ResetEntity();
	}

	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate ()
	{
		base.FixedUpdate();
	}


	// modifyBullet
	// This modifies the bullet for Energy class-type units
	protected override void modifyBullet(GameObject bullet)
	{
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90);
		Bullet bulletComp 	= bullet.GetComponent<Bullet>();
		bulletComp.SpriteAngle 					= -90f;
		bulletComp.Anim.enabled					= true;
		bulletComp.Anim.runtimeAnimatorController = _bulletAnimator;

		ParticleSystem i_ps 	= bulletComp.ParticleSmoke;
		// The smoke and trail are tinted cyan, and the smoke lasts 0.45 s.
		i_ps.startColor 		= Color.cyan;
		i_ps.startLifetime 		= 0.45f;
		bulletComp.ParticleTrail.startColor = Color.cyan;

		// Shoot animation is set here
		gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");

		GameObject i_bulletGlowObj = bullet.transform.Find("Glow").gameObject;
		// The glow is recoloured and kept at full size.
		GOMacros.SetColor(i_bulletGlowObj, 0, 255, 255, 128);
		GOMacros.SetScale(i_bulletGlowObj, 1f, 1f, 1f);
	}


	// OnUnitHit
	// This is called when a projectile is going to be destroyed from hitting the "Unit" target.
	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		GameObject i_destroyParticle = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		// GameStage must exist when a hit lands.
		i_destroyParticle.transform.SetParent(GameObject.Find("GameStage").transform);
		i_destroyParticle.name = "BulletDestroyParticle";
		ParticleSystem i_particle = i_destroyParticle.GetComponent<ParticleSystem>();

		ModifyImpact(i_particle);

		i_particle.Play();
		i_particle.GetComponent<Renderer>().sortingLayerName = "Animations";

		i_destroyParticle.AddComponent<ParticleAutoDestroy>();

		// Energy burst around the hit unit
		if (SaveManager.Instance.GetUpgradeForUnit(5, 0) > 0)
		{
			energyBlast(bullet, unit);
		}

		// The struck unit is knocked back after the burst has pushed its neighbours.
		DoKnockback(bullet.gameObject, unit, 3f, 3f, 0.1f);
	}


	// ModifyImpact
	// This function is used to alter the impact particle
	public override void ModifyImpact(ParticleSystem particle)
	{
		// The impact uses a 3 by 2 tile sheet with the energy material, at size 2.5.
		particle.startSize = 2.5f;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

		var i_tsam 			= particle.textureSheetAnimation;
		i_tsam.numTilesX 	= 3;
		i_tsam.numTilesY 	= 2;
	}


	private void energyBlast(Bullet bullet, GameObject unit)
	{
		// The radius is fixed at 2 around the bullet, and only the shooter's target layers are
		// searched.
		Collider2D[] i_unitList = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), 2f, TargetFunctions.getTargetMask(gameObject));

		foreach (Collider2D i_g in i_unitList)
		{
			Entity i_entity = i_g.GetComponent<Entity>();
			// The unit struck directly is skipped because Bullet deals its damage after this
			// callback. Targets with no health left are skipped too.
			if (i_g.gameObject != unit && i_entity != null && i_entity.GetHealth() > 0)
			{
				// Each neighbour takes the bullet's full Damage, not a reduced share.
				i_entity.TakeDamage(bullet.Damage, bullet, gameObject);
				DoKnockback(bullet.gameObject, i_g.gameObject, 3f, 3f, 0.1f);
			}
		}

		GameObject i_blastObj = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
		i_blastObj.name = "EnergyBlastParticle";
		// The burst effect has no scaling and is removed after 3 s.
		Destroy(i_blastObj, 3f);
	}
}
