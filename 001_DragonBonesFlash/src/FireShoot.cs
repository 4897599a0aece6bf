/*
 * Drives the firing of one Fire unit on top of ShootBase. preloadVirtual loads its audio,
 * animator, material and the impact and blast prefabs; Awake sets base stats before base.Awake;
 * Start adds upgrade-scaled bonuses after base.Start and then resets the Entity. Each fired bullet
 * passes through modifyBullet for its orange look, and the hit callbacks spawn impact particles
 * and call explosion. explosion deals area damage and, when upgrade slot 0x2 is owned, calls
 * itself again for each kill. _explodeScale is shared state that each caller sets just before
 * calling explosion, which reads it to size the blast.
 */
using UnityEngine;
 
// For Fire class-type units
public class FireShoot : ShootBase
{
	// Init-specific
	private Object _particleHit = null;
	private Object _particleBlast = null;

	private float _explodeScale = 1f;
	
	// Use this for loading assets that don't need instantiation.
	protected override void preloadVirtual()
	{
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_fire/Fire_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
		
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		_particleBlast = AssetManager.Instance.Load("FireBlast");
	
		// Before the game starts, each prefab is instantiated once with its AudioSource removed,
		// so it plays no sound, and the copy is destroyed after 0.016 seconds.
		if (!GameManager.Instance.GameStarted) {
			GameObject i_hitObj = (GameObject)GameObject.Instantiate(_particleHit);
			Destroy(i_hitObj.GetComponent<AudioSource>());
			Destroy(i_hitObj, 0.016f);
			
			GameObject i_blastObj = (GameObject)GameObject.Instantiate(_particleBlast);
			Destroy(i_blastObj.GetComponent<AudioSource>());
			Destroy(i_blastObj, 0.016f);
		}
	}


	/// <summary>
	/// Stats are assigned before base.Awake runs. _shotDelay is assigned after it, so 0.016 is the
	/// value that stays whatever base.Awake did.
	/// </summary>
	void Awake ()
	{
		FireRate		= 0.6f;
		Burst			= 2;
		Cooldown		= 2.5f;
		BulletLife		= 1.5f;
		BulletSpeed		= 7f;
		BulletHoming	= 0f;
		BulletHP		= 6;
		BulletIntercept = false;
		TargetRange		= 6f;
		TargetArc		= 180;
		Damage			= 2;
		ShotOrigin.Add(new Vector3(0.5f, -0.8f, 0f));

		// Owning any level of upgrade slot 0x0 for unit 0x8 doubles BulletHP from 6 to 12.
		if (SaveManager.Instance.GetUpgradeForUnit(0x8, 0x0) > 0)
		{
			BulletHP = 12;
		}
		
		base.Awake();
		_shotDelay = 0.016f;
	}

	
	// Use this for initialization
	void Start ()
	{
		base.Start();

		// Each bonus scales with the owned level of its slot: level 2 in slot 0x3 adds 4 Damage,
		// and level 3 in slot 0x4 lowers Cooldown by 0.24.
		Damage 		+= 2 * SaveManager.Instance.GetUpgradeForUnit(0x8, 0x3);
		Cooldown 	-= 0.08f * SaveManager.Instance.GetUpgradeForUnit(0x8, 0x4);
		GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(0x8, 0x5);
		// Slot 0x6 feeds both range and bullet life, so level 2 adds 2 to TargetRange and raises
		// BulletLife from 1.5 to 2.5.
		TargetRange += 1 * SaveManager.Instance.GetUpgradeForUnit(0x8, 0x6) ;
		BulletLife += 0.5f * SaveManager.Instance.GetUpgradeForUnit(0x8, 0x6);
		
		// Set to reset stats
		gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void FixedUpdate ()
	{
		base.FixedUpdate();
	}


	// modifyBullet
	// This modifies the bullet for Fire class-type units
	protected override void modifyBullet(GameObject bullet)
	{
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		
		bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90);
		Bullet bulletComp 	= bullet.GetComponent<Bullet>();
		bulletComp.SpriteAngle 					= -90f;
		// The sprite is cleared and the animator enabled, so the bullet's look comes from
		// _bulletAnimator.
		bulletComp.SprRenderer.sprite			= null;
		bulletComp.Anim.enabled					= true;
		
		bulletComp.Anim.runtimeAnimatorController = _bulletAnimator;
		
		// Adjust bullet particle systems
		ParticleSystem i_ps 					= bulletComp.ParticleSmoke;
		var i_psem 	= i_ps.emission;
		i_psem.rate = new ParticleSystem.MinMaxCurve(8f);
		i_ps.startColor = new Color(1f,0.5f,0f,1f);
		i_ps.startLifetime = 0.45f;
		i_ps.startSize = 1.75f;
		
		// The trail is stopped and cleared, so only the orange smoke follows the bullet.
		bulletComp.ParticleTrail.Stop();
		bulletComp.ParticleTrail.Clear();
		
		// Shoot animation is set here
		gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
		
		GameObject i_bulletGlowObj = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(i_bulletGlowObj, 255, 128, 0, 128);
		GOMacros.SetScale(i_bulletGlowObj, 1f, 1f, 1f);
		// The collider is set to 1 by 1 before the whole bullet is scaled by 1.75, so it covers
		// 1.75 by 1.75 world units.
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(1f,1f);
		
		GOMacros.SetScale(bullet, 1.75f, 1.75f, 1.75f);
	}


	// OnUnitHit
	// This is called when a projectile is going to be destroyed from hitting the "Unit" target.
	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		// Instantiate impact particle
		GameObject i_destroyParticle = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		// The impact particle is parented to GameStage rather than to the bullet, so destroying
		// the bullet does not take the particle with it.
		i_destroyParticle.transform.SetParent(GameObject.Find("GameStage").transform);
		i_destroyParticle.name = "BulletDestroyParticle";
		ParticleSystem i_particle = i_destroyParticle.GetComponent<ParticleSystem>();

		ModifyImpact(i_particle);
		
		i_particle.Play();
		i_particle.GetComponent<Renderer>().sortingLayerName = "Animations";

		i_destroyParticle.AddComponent<ParticleAutoDestroy>();
		
		
		// Generate blast upon impact
		if (SaveManager.Instance.GetUpgradeForUnit(0x8, 0x2) > 0)
		{
			// Check for kill shots
			if (unit.GetComponent<Entity>().GetHealth() <= bullet.Damage)
			{
				// The kill check compares current health with bullet.Damage: health 4 against
				// Damage 4 counts as a kill and sets off a blast at scale 2.
				_explodeScale = 2f;
				explosion(bullet);
			}
		}


	}
		

	// OnBulletHit
	// This is called when a projectile is going to be destroyed from hitting the "Bullet" target.
	public override void OnBulletHit(Bullet bullet, GameObject target)
	{
	}


	// OnDestHit
	// This is called when a projectile is going to be destroyed from hitting the "Barrier" target.
	public override void OnDestHit(Bullet bullet, GameObject dest)
	{
		// explosion runs first, while the bullet still holds its position and Damage. The particle
		// is detached before the bullet object is destroyed.
		_explodeScale = 0.75f;
		explosion(bullet);

		bullet.HP -= 1;
		bullet.DetachParticle();
		Destroy(bullet.gameObject);
		AudioManager.Instance.PlayOneShot(bullet.SfxExplode, 0.3f);

	}


	// OnBulletDestroyed
	// This is called when the bullet is going to be destroyed from any means
	public override void OnBulletDestroyed(Bullet bullet)
	{
	}


	// OnDoodHit
	public override void OnDoodHit(Bullet bullet, GameObject dood)
	{
		// HP drops by one per hit, and each hit explodes at scale 0.75. A bullet at HP 6 survives
		// five hits and is destroyed on the sixth.
		bullet.HP -= 1;
		
		_explodeScale = 0.75f;
		explosion(bullet);
		if (bullet.HP <= 0)
		{
			bullet.DetachParticle();
			Destroy(bullet.gameObject);
		}
	}


	// ModifyImpact
	// This function is used to alter the impact particle
	public override void ModifyImpact(ParticleSystem particle)
	{
		particle.startSize = 3f;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
			
		var i_tsam 			= particle.textureSheetAnimation;
		// The 3 by 2 texture sheet gives six frames. The sparks stay orange while their alpha
		// fades from 1 to 0 over their lifetime.
		i_tsam.numTilesX 	= 3;
		i_tsam.numTilesY 	= 2;

		ParticleSystem sparksObj = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		var i_sparkCol = sparksObj.colorOverLifetime;
		Gradient i_gradient = new Gradient();
        i_gradient.SetKeys(
				new GradientColorKey[] { new GradientColorKey(new Color(1f,0.5f,0f,1f), 0.0f), new GradientColorKey(new Color(1f,0.5f,0f,1f), 1.0f) },
            	new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
            );

		i_sparkCol.color = new ParticleSystem.MinMaxGradient(i_gradient);
	}


	private void explosion(Bullet bullet)
	{
		// Collects the colliders within radius 2 of the bullet that match this shooter's target
		// mask.
		Collider2D[] i_unitList = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), 2f, TargetFunctions.getTargetMask(gameObject));
		
		int i_damage = bullet.Damage;
		// Owning slot 0x1 adds a flat 3 to each blast hit, so Damage 6 becomes 9.
		if (SaveManager.Instance.GetUpgradeForUnit(0x8, 0x1) > 0)
		{
			i_damage += 3;
		}
		

		foreach (Collider2D i_g in i_unitList)
		{
			if (i_g.GetComponent<Entity>() != null)
			{
				// Only living entities are hit. A unit killed here fails this check afterwards, so
				// a nested explosion skips it. Because each nesting needs a new kill, the chain
				// ends once no kills remain.
				if (i_g.GetComponent<Entity>().GetHealth() > 0)
				{
					i_g.GetComponent<Entity>().TakeDamage(i_damage, bullet, gameObject);

					// Instantiate impact particle
					GameObject i_destroyParticle = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
					// The particle is spawned at the shooter but then parented to the hit unit and
					// moved to its sprite offset, so it follows that unit.
					i_destroyParticle.transform.SetParent(i_g.transform);
					i_destroyParticle.transform.localPosition = TargetFunctions.getSpriteOffset(i_g.gameObject);
					i_destroyParticle.name = "BulletDestroyParticle";
					ParticleSystem i_particle = i_destroyParticle.GetComponent<ParticleSystem>();

					ModifyImpact(i_particle);
					
					i_particle.Play();
					i_particle.GetComponent<Renderer>().sortingLayerName = "Animations";

					i_destroyParticle.AddComponent<ParticleAutoDestroy>();

					DoKnockback(bullet.gameObject, i_g.gameObject, 4f, 4f, 0.1f);

					// A kill runs explosion again at the same bullet position with scale 2, which
					// damages every unit still alive in the radius another time.
					if (SaveManager.Instance.GetUpgradeForUnit(0x8, 0x2) > 0)
					{
						// Explode again if enemy is killed by this bullet
						if (i_g.GetComponent<Entity>().GetHealth() <= 0)
						{
							_explodeScale = 2f;
							explosion(bullet);
						}
					}
				}
			}
		}

		GameObject i_blastObj = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
		i_blastObj.name = "EnergyBlastParticle";
		// The blast particle is scaled by _explodeScale and destroyed after 3 seconds.
		GOMacros.SetScale(i_blastObj, _explodeScale, _explodeScale, _explodeScale);
		Destroy(i_blastObj, 3f);
	}

}
