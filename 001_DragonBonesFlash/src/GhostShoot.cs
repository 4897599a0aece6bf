/*
 * Drives the firing of one Geist unit on ShootBase. Assets preload first, Awake sets stats around
 * base.Awake, and Start applies upgrade levels after base.Start before resetting the Entity.
 * modifyBullet tints each bullet green and hands it to the jitter coroutine, which swings the
 * bullet's heading back and forth for as long as its CollisionControl2D exists. A unit hit spawns
 * an impact and knocks the unit back. A bullet hit can, when upgrade slot 0x1 is owned, send the
 * other bullet back toward whoever fired it.
 */
using UnityEngine;
using System.Collections;
 
// For Geist class-type units
public class GhostShoot : ShootBase 
{
	// Init-specific
	private Object _particleHit = null;

	// Use this for loading assets that don't need instantiation.
	protected override void preloadVirtual()
	{
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_geist/Ghost_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
		
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
	
		// Before the game starts, the impact prefab is instantiated once with its sound removed
		// and destroyed after 0.016 seconds.
		if (!GameManager.Instance.GameStarted) {
			GameObject i_blastObj = (GameObject)GameObject.Instantiate(_particleHit);
			Destroy(i_blastObj.GetComponent<AudioSource>());
			Destroy(i_blastObj, 0.016f);
		}
	}


	void Awake ()
	{
		FireRate		= 1;
		Burst			= 2;
		Cooldown		= 1.5f;
		BulletLife		= 5f;
		BulletSpeed		= 7f;
		BulletHoming	= 0f;
		BulletHP		= 3;
		BulletIntercept = true;
		TargetRange		= 7f;
		TargetArc		= 180;
		Damage			= 4;
		ShotOrigin.Add(new Vector3(0f, -0.4f, 0f));

		// Slot 0x0 raises Burst from 2 to 3, and slot 0x2 doubles BulletHP from 3 to 6.
		if (SaveManager.Instance.GetUpgradeForUnit(0x6, 0x0) > 0)
		{
			Burst += 1;
		}
		
		if (SaveManager.Instance.GetUpgradeForUnit(0x6, 0x2) > 0)
		{
			BulletHP = 6;
		}
		
		
		base.Awake();
		_shotDelay = 0.016f;
	}

	
	// Use this for initialization
	void Start ()
	{
		base.Start();

		// Damage grows by 2 per level of slot 0x4, health by 3 per level of slot 0x5, and
		// TargetRange by 1 per level of slot 0x6.
		Damage 		+= 2 * SaveManager.Instance.GetUpgradeForUnit(0x6, 0x4);
		GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(0x6, 0x5);
		TargetRange += 1 * SaveManager.Instance.GetUpgradeForUnit(0x6, 0x6) ;

		// Set to reset stats
		gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void FixedUpdate ()
	{
		base.FixedUpdate();
	}


	// modifyBullet
	// This modifies the bullet for Geist class-type units
	protected override void modifyBullet(GameObject bullet)
	{
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		
		// RotateAroundLocal takes radians, so -PI/2 turns the bullet a quarter turn clockwise
		// about its local z axis.
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		Bullet bulletComp 	= bullet.GetComponent<Bullet>();
		bulletComp.SpriteAngle 					= -90f;
		bulletComp.SprRenderer.sprite			= null;
		bulletComp.Anim.enabled					= true;
		
		bulletComp.Anim.runtimeAnimatorController = _bulletAnimator;
		
		// Adjust bullet particle systems
		ParticleSystem i_ps 					= bulletComp.ParticleSmoke;
		var i_psem 								= i_ps.emission;
		i_psem.rate 							= new ParticleSystem.MinMaxCurve(8f);
		i_ps.startColor 						= new Color(0.5f, 1f, 0f, 1f);
		i_ps.startLifetime 						= 0.65f;
		i_ps.startSize 							= 1.5f;

		bulletComp.ParticleTrail.Stop();
		bulletComp.ParticleTrail.Clear();
		
		// Shoot animation is set here
		gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
		
		// jitter runs on this shooter, not on the bullet, and its loop ends once the bullet's
		// CollisionControl2D is destroyed.
		StartCoroutine(jitter(bullet.GetComponent<CollisionControl2D>()));
		
		GameObject i_bulletGlowObj = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(i_bulletGlowObj, 0, 255, 0, 128);
		GOMacros.SetScale(i_bulletGlowObj, 1f, 1f, 1f);
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
	}


	/// <summary>
	/// Turns obj 3 degrees per frame, clockwise when vel is zero or positive and counterclockwise
	/// when vel is negative, until obj is destroyed.
	/// </summary>
	private IEnumerator spin(GameObject obj, float vel)
	{
		while(obj != null)
		{
			Vector3 i_rot = obj.transform.eulerAngles;
			i_rot.z -= 3 * Mathf.Sign(vel);
			
			obj.transform.eulerAngles = i_rot;
			
			yield return new WaitForEndOfFrame();
		}
	}


	private IEnumerator jitter(CollisionControl2D control)
	{
		int i = 0;
		int multiplier = 1;
		
		float angle = Mathf.Atan2(control.GetVelocity().y, control.GetVelocity().x) * Mathf.Rad2Deg;
		// sign is +1 when the heading points right or straight up or down, since Mathf.Sign(0) is
		// 1, and -1 when it points left. In the leftward case the sprite is flipped vertically.
		float sign = Mathf.Sign(Mathf.Cos(angle * Mathf.Deg2Rad));
		if (sign == -1 && !control.gameObject.GetComponent<SpriteRenderer>().flipY ) {
			control.gameObject.GetComponent<SpriteRenderer>().flipY = true;
		}
		
		// The heading starts 60 degrees off the velocity, then moves 4 degrees per frame at
		// unchanged speed and reverses direction every 31 frames. A rightward shot at 0 degrees
		// swings from 60 down to -64, then back up to 60.
		angle += 60 * sign;
		
		while (control != null)
		{
			float vel = control.GetVelocity().magnitude;
			angle -= 4 * multiplier * sign;
			control.setVelocityX(vel * Mathf.Cos(angle*Mathf.Deg2Rad));
			control.setVelocityY(vel * Mathf.Sin(angle*Mathf.Deg2Rad));

			i++;
			if (i > 30)
			{
				i = 0;
				multiplier *= -1;
			}

			yield return new WaitForEndOfFrame();
		}
	}


	// OnUnitHit
	// This is called when a projectile is going to be destroyed from hitting the "Unit" target.
	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		// Owning slot 0x2 raises this bullet's Damage by 2 on each unit hit.
		if (SaveManager.Instance.GetUpgradeForUnit(0x6, 0x2) > 0)
		{
			bullet.Damage += 2;
		}
		
		
		// Instantiate impact particle
		GameObject i_destroyParticle = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		i_destroyParticle.transform.SetParent(GameObject.Find("GameStage").transform);
		i_destroyParticle.name = "BulletDestroyParticle";
		ParticleSystem i_particle = i_destroyParticle.GetComponent<ParticleSystem>();

		ModifyImpact(i_particle);

		i_particle.Play();
		i_particle.GetComponent<Renderer>().sortingLayerName = "Animations";

		i_destroyParticle.AddComponent<ParticleAutoDestroy>();
		
		
		DoKnockback(bullet.gameObject, unit, 3f, 3f, 0.1f);
	}

	
	// OnBulletHit
	// This is called when a projectile is going to be destroyed from hitting the "Bullet" target.
	public override void OnBulletHit(Bullet bullet, GameObject target)
	{
		// Here target is the other bullet. Slot 0x2 adds 2 to this bullet's Damage, and slot 0x1
		// sends the other bullet back.
		if (SaveManager.Instance.GetUpgradeForUnit(0x6, 0x2) > 0)
		{
			bullet.Damage += 2;
		}
		
		if (SaveManager.Instance.GetUpgradeForUnit(0x6, 0x1) > 0)
		{
			deflectBullet(target);
		}
	}


	// deflectBullet
	// This is called when a projectile is going to be destroyed from hitting the "Bullet" target.
	// Deflects it back specifically to deal with friendly fire :D
	private void deflectBullet (GameObject target)
	{
		// The deflected bullet's glow, smoke and trail are recoloured to the Geist green.
		GameObject i_Obj = target.transform.Find("Glow").gameObject;
			GOMacros.SetColor(i_Obj, 0, 255, 0, 128);
		
			ParticleSystem i_ps 							= target.GetComponent<Bullet>().ParticleSmoke;
			var i_psem 	= i_ps.emission;
			i_ps.startColor 		= new Color(0.5f, 1f, 0f, 1f);
			i_ps 							= target.GetComponent<Bullet>().ParticleTrail;
			i_psem 	= i_ps.emission;
			i_ps.startColor 		= new Color(0.5f, 1f, 0f, 1f);

			Bullet i_b = target.GetComponent<Bullet>();
			// Source and Target are swapped, so the bullet now belongs to this shooter and is
			// aimed at the unit that fired it. InitSource and SourceShoot run only after Source
			// has been replaced.
			GameObject i_oldSource = i_b.Source;
			i_b.Source = gameObject;
			i_b.Target = i_oldSource;
			i_b.Damage = (int)(i_b.Damage * 1f);
			i_b.InitSource();
			i_b.SourceShoot(this);
			i_b.Homing = 2f;
			i_b.TimeOut = 10f;
			
			// The bullet is turned to face along the line from its new source to its new target.
			float i_angle = GOMacros.getAngleTo(i_b.Source, i_b.Target);
			Quaternion i_q = i_b.transform.localRotation;
			i_q.eulerAngles = new Vector3(0f, 0f, i_angle);
			i_b.transform.localRotation = i_q;
			
			// The bullet gains one HP, and its velocity is reversed and scaled by 1.25, so (3, -4)
			// becomes (-3.75, 5).
			i_b.HP += 1;
			
			CollisionControl2D i_col = i_b.GetComponent<CollisionControl2D>();
			Vector3 i_vel = i_col.GetVelocity();
			i_col.setVelocityX(i_vel.x * -1.25f);
			i_col.setVelocityY(i_vel.y * -1.25f);
	}
	
	
	// OnBulletDestroyed
	// This is called when the bullet is going to be destroyed from any means
	public override void OnBulletDestroyed(Bullet bullet)
	{
	}


	// ModifyImpact
	// This function is used to alter the impact particle
	public override void ModifyImpact(ParticleSystem particle)
	{
		particle.startSize = 3f;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
			
		var i_tsam 			= particle.textureSheetAnimation;
		i_tsam.numTilesX 	= 3;
		i_tsam.numTilesY 	= 2;

		// Unlike the impact's main particles, its sparks stay white while their alpha fades from 1
		// to 0.
		ParticleSystem sparksObj = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		var i_sparkCol = sparksObj.colorOverLifetime;
		Gradient i_gradient = new Gradient();
        i_gradient.SetKeys(
				new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) },
            	new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
            );

		i_sparkCol.color = new ParticleSystem.MinMaxGradient(i_gradient);
	}
}
