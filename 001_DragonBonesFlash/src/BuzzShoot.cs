/*
 * Runs an upgradable energy shooter whose bullets chain between targets. On each hit the bullet
 * turns into a bolt, and chainBounce steers it toward another nearby target it has not yet hit.
 * Awake and Start apply the upgrade levels that SaveManager reports for unit 10, including the
 * search radius _aoe. With the return upgrade, a bullet that finds no new target is sent back to
 * the shooter and recorded in _returning. Update watches that dictionary and, once such a bullet
 * comes within 2.25 units, bounces it again from there. Redirection runs on LeanTween delayed
 * calls, 0.1 s after the hit.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class BuzzShoot : ShootBase {

	private UnityEngine.Object _particleHit;
	private float _aoe;
	private RuntimeAnimatorController _ball;
	private RuntimeAnimatorController _bolt;

	
	protected override void preloadVirtual() {
		this._fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
		this._hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");	
		
		this._bolt = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/buzz_bolt/Buzz_Bolt");
		this._ball = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/buzz_bolt/Buzz_Ball");

		this._impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_energy_impact");

		this._particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		
		// Before play, one impact particle is spawned with its AudioSource removed so it makes no
		// sound. It is destroyed after 0.016 s.
		if(!GameManager.Instance.GameStarted) {			
			GameObject object_hit = (GameObject)GameObject.Instantiate(this._particleHit);
			GameObject.Destroy(object_hit.GetComponent<AudioSource>());
			GameObject.Destroy(object_hit, 0.016f);
		}
		
	}
	
	void Awake () {
		
		this.FireRate = 0.8f;
		this.Burst = 2;
		this.Cooldown = 1.5f;
		this.BulletLife = 4;
		this.BulletSpeed = 15;
		this.BulletHoming = 0;
		this.BulletIntercept = false;
		this.BulletHP = 2;
		this.TargetRange = 9;
		this.TargetArc = 120;
		this.Damage = 4;

		// Multishots and ShotOrigin grow together, so each index pairs a value with its origin.
		// The multishot upgrade adds a second pair.
		this.Multishots.Add (0);
		this.ShotOrigin.Add (new Vector3 (0.5f,0.6f,0));
		
		//upgrade path 1
		if (SaveManager.Instance.GetUpgradeForUnit (10, 0) > 0) { //multishot 
			this.Multishots.Add (5);
			this.ShotOrigin.Add (new Vector3 (0.5f,0.9f,0));
		}

		//upgrade path 2
		this._aoe = 4f;
		// This upgrade doubles the radius that chainBounce searches for the next target, from 4 to
		// 8.
		if (SaveManager.Instance.GetUpgradeForUnit (10, 1) > 0) { //AOE
			this._aoe = 8f;
		}

		//upgrade path 3
		if (SaveManager.Instance.GetUpgradeForUnit (10, 3) > 0) {
			// This adds the level itself: level 2 raises BulletHP from 2 to 4. Index 2 is not read
			// here; chainBounce uses it for the return behaviour.
			this.BulletHP += SaveManager.Instance.GetUpgradeForUnit (10, 3);
		}



		base.Awake ();

		// This is set after base.Awake, so any value base.Awake leaves in _shotDelay is replaced.
		this._shotDelay = 0.2f;
	}
	
	// Use this for initialization
	void Start () {
		
		base.Start ();
		
		//upgrade path 4
		this.Damage += 2*SaveManager.Instance.GetUpgradeForUnit(10,4);
		//upgrade path 5
		Entity entity = base.gameObject.GetComponent<Entity> ();
		// Each level adds 3 health and, below, 3 shield. ResetEntity then runs with the raised
		// values.
		entity.health += 3*SaveManager.Instance.GetUpgradeForUnit(10,5);
		//upgrade path 6
		entity = base.gameObject.GetComponent<Entity> ();
		entity.shield += 3*SaveManager.Instance.GetUpgradeForUnit(10,6);
		
		base.gameObject.GetComponent<Entity> ().ResetEntity ();
	}
	
	// Update is called once per frame
	void Update () {
		Bullet targetBullet = null;
		// The break means at most one bullet is bounced per frame. Destroyed bullets compare equal
		// to null under Unity's overloaded equality and are skipped.
		foreach(Bullet bullet in this._returning.Keys) {
									if (bullet != null) {
						if (GOMacros.getDistanceTo(bullet.gameObject, this.gameObject) <= 2.25f) {
						targetBullet = bullet;
						this.chainBounce(bullet, null);
					
						break;
						}
					}
		}

		if (targetBullet != null) {
			// Removal waits until after the loop because changing a Dictionary while enumerating
			// its keys throws InvalidOperationException.
			this._returning.Remove(targetBullet);
		}
	}
	
	void FixedUpdate() {
		base.FixedUpdate ();
	}

	public override void OnBeforeShoot (Vector3 origin) {
		base.gameObject.GetComponent<CharControl> ().AnimateSpriteState ("Shoot");
	}

	protected override void modifyBullet(GameObject bullet) {
		AudioManager.Instance.PlayOneShot(this._fireAudio, 0.5f);
		
		bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90); //-90 deg
		
		Bullet bulletObject = bullet.GetComponent<Bullet>();
		bulletObject.SpriteAngle = -90;
		
		bulletObject.Anim.enabled = true;
		// Bullets start with the small ball animation; OnUnitHit swaps in the bolt.
		bulletObject.Anim.runtimeAnimatorController = this._ball;
		
		bulletObject.ParticleSmoke.Stop();
		bulletObject.ParticleSmoke.Clear();
		bulletObject.ParticleTrail.Stop();
		bulletObject.ParticleTrail.Clear();
		
		base.gameObject.GetComponent<CharControl> ().AnimateSpriteState ("Shoot");
		
		GameObject glow = bullet.transform.Find("Glow").gameObject;
		glow.transform.localPosition = new Vector3(0, 0, 0);
		GOMacros.SetColor(glow, 0, 255, 255,  128);
		GOMacros.SetScale(glow, 0.5f, 0.5f, 1f);
		// The whole bullet is shrunk to 0.6; OnUnitHit later sets it to 1.5.
		GOMacros.SetScale (bullet, 0.6f, 0.6f, 0.6f);
	}
	
	public override void ModifyImpact(ParticleSystem particle) {
		
		particle.startSize = 2.5f;
		particle.GetComponentInChildren<ParticleSystemRenderer> ().material = this._impactMaterial;
		ParticleSystem.TextureSheetAnimationModule tex = particle.textureSheetAnimation;
		tex.numTilesX = 3;
		tex.numTilesY = 2;
		
		ParticleSystem sparks = particle.gameObject.transform.Find ("Sparks").GetComponent<ParticleSystem> ();
		ParticleSystem.ColorOverLifetimeModule sparksColorOverLifetime = sparks.colorOverLifetime;
		
		
		
		Gradient sparksGrad = new Gradient ();
		sparksGrad.SetKeys (new GradientColorKey[] { 
			new GradientColorKey (Color.red, 0f), 
			new GradientColorKey (Color.red, 1f) }, 
			
			new GradientAlphaKey[] { new GradientAlphaKey (1f, 0f), 
				new GradientAlphaKey (0f, 1f) 
			});
		sparksColorOverLifetime.color = new ParticleSystem.MinMaxGradient (sparksGrad);
	}
	
		
	public override void OnBulletTimeout (Bullet bullet) {
		
		// The expired bullet is hidden with its particles detached instead of producing an impact.
		bullet.DetachParticle ();
		GOMacros.SetVisible(bullet.gameObject, false);
		
	}
	
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		
		GameObject object_hit = Instantiate (this._particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		object_hit.transform.SetParent(UnityEngine.GameObject.Find ("GameStage").transform);
		object_hit.name = "BulletDestroyParticle";
		
		ParticleSystem particle = object_hit.GetComponent<ParticleSystem> ();
		this.ModifyImpact (particle);
		particle.Play ();


		particle.GetComponent<Renderer> ().sortingLayerName = "Animations";
		
		object_hit.AddComponent<ParticleAutoDestroy>();


		// This gradient replaces the all-red one that ModifyImpact set above, so the sparks of a
		// hit shift from red to cyan while fading.
		ParticleSystem sparks = particle.gameObject.transform.Find ("Sparks").GetComponent<ParticleSystem> ();
		ParticleSystem.ColorOverLifetimeModule sparksColorOverLifetime = sparks.colorOverLifetime;
		
		
		
		Gradient sparksGrad = new Gradient ();
		sparksGrad.SetKeys (new GradientColorKey[] { 
			new GradientColorKey (Color.red, 0f), 
			new GradientColorKey (Color.cyan, 1f) }, 
			
			new GradientAlphaKey[] { new GradientAlphaKey (1f, 0f), 
				new GradientAlphaKey (0f, 1f) 
			});
		sparksColorOverLifetime.color = new ParticleSystem.MinMaxGradient (sparksGrad);
		
		// From the first hit on, the bullet plays the bolt animation at 1.5 scale.
		bullet.Anim.runtimeAnimatorController = this._bolt;
		GOMacros.SetScale (bullet.gameObject, 1.5f, 1.5f, 1.5f);

		this.DoKnockback(bullet.gameObject, unit, 4, 4, 0.1f);

		// The hit unit is passed so chainBounce cannot pick it as the next target.
		chainBounce(bullet, unit);
	}
	
	void chainBounce(Bullet bullet, GameObject unit) {
		// Collects every collider within _aoe of the bullet on the layers that
		// TargetFunctions.getTargetMask returns for the shooter.
		Collider2D[] targets = Physics2D.OverlapCircleAll (new Vector2 (bullet.transform.position.x, bullet.transform.position.y), this._aoe, TargetFunctions.getTargetMask(this.gameObject));

		GameObject bounceTarget = null;
		
		int attempts = 0;
		
		// This makes up to five random picks, and repeats are possible. A rejected pick still
		// counts, so if three nearby colliders were all already targeted, all five attempts fail.
		// An empty result skips the loop and leaves attempts at 0.
		while (attempts < 5 && targets.Length > 0) {
			attempts++;
			Collider2D t = targets [UnityEngine.Random.Range (0,targets.Length)];
			if( t.gameObject == unit || bullet.DidTarget(t.gameObject)) {
				continue;
			}
			else{
				bounceTarget = t.gameObject;
				break;
			}
		}
		
		// The bullet returns only when upgrade index 2 is owned and five picks have failed. An
		// empty search leaves attempts at 0 and never triggers this, so such a bullet keeps its
		// course.
		if (SaveManager.Instance.GetUpgradeForUnit (10, 2) > 0) {
			if (attempts >= 5 && bounceTarget == null) {
				_returning[bullet] = true;
				bounceTarget = this.gameObject;
				LeanTween.delayedCall(this.gameObject, 1f, delegate() {
					bullet.RefreshTargets(bounceTarget.gameObject);
				});
			}
		}

		// After 0.1 s, the bullet is steered at the chosen target, or left unchanged when none was
		// chosen.
		LeanTween.delayedCall(0.1f, delegate() {
			if( bounceTarget != null){
				Vector3 origin = bullet.gameObject.transform.position + (Vector3)TargetFunctions.getSpriteOffset(bullet.gameObject);
				Vector3 target = bounceTarget.transform.position + (Vector3)TargetFunctions.getSpriteOffset(bounceTarget);
				
				float _angle = Mathf.Atan2((target.y - origin.y), (target.x - origin.x));			
				CollisionControl2D _collision = bullet.gameObject.GetComponent<CollisionControl2D>();
				// Speed is kept and only the direction changes. At speed 15 with a target straight
				// above, the angle is π/2 and the velocity becomes (0, 15).
				float speed = _collision.GetVelocity().magnitude;
				
				_collision.setVelocityX (Mathf.Cos(_angle)*speed);
				_collision.setVelocityY (Mathf.Sin(_angle)*speed);
				
				Quaternion _quaternion = bullet.transform.localRotation;
				// The bullet is turned to face its new direction, with the radian angle converted
				// to degrees.
				_quaternion.eulerAngles = new Vector3(0, 0, _angle*TargetFunctions.Rad2Deg);
				bullet.transform.localRotation = _quaternion;

				bullet.Target = bounceTarget.gameObject;

				// After a further 1 s, the bullet's targets are refreshed with the new target.
				LeanTween.delayedCall(this.gameObject, 1f, delegate() {

					bullet.RefreshTargets(bounceTarget.gameObject);
				});
			}
		});
		
	}

	/// <summary>
	/// The keys are bullets sent back toward the shooter. Every value written is true, and only the
	/// keys are read.
	/// </summary>
	private Dictionary<Bullet, bool> _returning = new Dictionary<Bullet, bool>();
}
