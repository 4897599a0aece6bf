/*
 * Defines a weapon that fires razor projectiles from a unit and sprays extra spikes in a ring on a
 * double jump. Base stats are set in Awake. Start then adds upgrade bonuses read from SaveManager
 * for unit 11, so those bonuses build on the Awake values. Bullets come from the shared ShootBase
 * pipeline and are restyled in modifyBullet, while ring spikes are built by hand in jumpSpike. On
 * a hit, OnUnitHit spawns the impact particle, ModifyImpact restyles it, and the target is knocked
 * back.
 */
using UnityEngine;

public class RazorSlash : ShootBase {

	private Sprite _spriteBullet;
	private Object _particleHit;

	override protected void preloadVirtual() {
		_spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "razor_projectile");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");

		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		
		// Hack: particle r eference in explosion need to somewhat present for stupid Unity memory management to work correctly
		//       it seems cache gets cleared when hitting the end of the scene somewhat
		if (!GameManager.Instance.GameStarted) {
			// The throwaway instance has its AudioSource removed so it makes no sound before it is
			// destroyed.
			GameObject hit = (GameObject) Instantiate (_particleHit);
			Destroy(hit.GetComponent<AudioSource> ());
			Destroy (hit, 0.016f);
		}
	}
	
	// Use this for initialization
	void Awake () {
		FireRate = 0.9f;                    // Rate of fire (units per second)
		Burst = 1f;                     // Burst rate (max shoot per trigger)
		Cooldown = 0.9f;                  // Time between burst
		
		BulletLife = 0.35f;               // Time to live
		BulletSpeed = 12f;
		BulletHoming = 0f;               // Steering radius in degrees per seconds
		BulletHP = 10;                    // Strenght of shoot structure in number of hits
		BulletRecoil = 0f;              // Force of shot
		BulletIntercept = true;
		TargetRange = 3.5f;                // Target aquistion range in m,
		TargetArc = 60f;                // Target aquistion arc in degrees from straight forward
		Damage = 4;                   // Damage

		// Multishots and ShotOrigin are filled in step, one origin per multishot entry, so a
		// second shot needs both lists to grow.
		Multishots.Add(0f);	            // Shots in each multishot
		ShotOrigin.Add(new Vector3(0.25f, -0.5f, 0));

		// With upgrade slot 2 owned, a second shot entry of 30 is added beside the first entry of
		// 0.
		if (SaveManager.Instance.GetUpgradeForUnit(11, 2) > 0) {
			Multishots.Add(30f);	            // Shots in each multishot
			ShotOrigin.Add(new Vector3(0.25f, -0.5f, 0));
		}
		// The three shot fields below are assigned only after base.Awake has returned.
		base.Awake ();

		_shotDelay = 0.08f;              // in this intervals
		_shotClampAngle = 5f;             // Max angle between shots ordered by arc or degrees?
		_shotClampArc = 60f;               // Max angle between shots ordered by arc or degrees?
	}
	
	// Use this for initialization
	void Start () {
		base.Start();
		// Each level of slot 3 takes 0.08 off Cooldown and FireRate; at level 2 both fall from 0.9
		// to 0.74. No lower bound is applied.
		Cooldown -= 0.08f * SaveManager.Instance.GetUpgradeForUnit(11, 3);
		FireRate -= 0.08f * SaveManager.Instance.GetUpgradeForUnit(11, 3);
		Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(11, 4);
		gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(11, 5);
		gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(11, 6);
		// Slot 1 lengthens both bullet life and range by 0.3 per level; at level 1, BulletLife
		// becomes 0.65 and TargetRange becomes 3.8.
		BulletLife += (float) (0.3 * SaveManager.Instance.GetUpgradeForUnit(11, 1));
		TargetRange +=  (float) (0.3 * SaveManager.Instance.GetUpgradeForUnit(11, 1));

		// ResetEntity runs after the shield and health bonuses have been added to the Entity.
		gameObject.GetComponent<Entity>().ResetEntity();
		// Removing the handler before adding it keeps a single subscription, even if one was
		// already attached.
		gameObject.GetComponent<Entity>().EntityOnHealthDamage -= EntityOnHealthDamage;
		gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void FixedUpdate () {
		base.FixedUpdate ();
	}

	/// <summary>
	/// The x and y values are worked out from the angle to _currentTarget; the visible effect of
	/// this method is the "Shoot" sprite state.
	/// </summary>
	public override void OnBeforeShoot(Vector3 origin) {
		float x = transform.position.x + _spriteOffset.x;
		float y = transform.position.y + _spriteOffset.y;

		Vector2 offset = TargetFunctions.getSpriteOffset (_currentTarget);
		float targetX = _currentTarget.transform.position.x + offset.x;
		float targetY = _currentTarget.transform.position.y + offset.y;
		float radAngle = Mathf.Atan2 (targetY - y, targetX - x);

		x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(radAngle));
		y = _spriteOffset.y + origin.y;
		
		gameObject.GetComponent<CharControl> ().AnimateSpriteState ("Shoot");
	}

	override protected void modifyBullet (GameObject bullet) {
		// RotateAroundLocal takes radians, so this turns the bullet a quarter turn clockwise,
		// matching the SpriteAngle of -90.
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		bullet.GetComponent<Bullet> ().SpriteAngle = -90f;
		bullet.GetComponent<SpriteRenderer> ().sprite = _spriteBullet;
		GOMacros.SetScale (bullet, 1f, 1f, 0.5f);
		Vector2 spriteSize = bullet.GetComponent<SpriteRenderer> ().sprite.bounds.size;
		// The collider is 66% of the sprite bounds; a 1 by 0.5 sprite gives a 0.66 by 0.33 box.
		bullet.GetComponent<BoxCollider2D> ().size = spriteSize * 0.66f;
		Bullet b = bullet.GetComponent<Bullet>();
		// The prefab's smoke and trail particles are stopped and cleared, so the razor sprite and
		// glow are all that show.
		b.ParticleSmoke.Stop ();
		b.ParticleSmoke.Clear();			
		b.ParticleTrail.Stop ();
		b.ParticleTrail.Clear();

		GameObject glow = bullet.transform.Find ("Glow").gameObject;
		GOMacros.SetColor (glow, 255,128,0, 255);
		GOMacros.SetScale (glow, 1.5f, 0.75f, 1f);
		glow.transform.localPosition = new Vector3 (0.5f, 0f);

		AudioManager.Instance.PlayOneShot (_fireAudio, 0.5f);
		bullet.GetComponent<Bullet>().SourceShoot(this);
	}
	
	override public void OnAfterShoot() {
	}

	override public void EntityOnHealthDamage(Bullet bullet) {
	}

	public void OnWallJump() {
	}

	/// <summary>
	/// A double jump plays the roll animation and then fires the spike ring, which is empty unless
	/// upgrade slot 0 is owned.
	/// </summary>
	public void OnDoubleJump() {
		gameObject.GetComponent<CharControl> ().AnimateSpriteState ("Roll");
		launchSpikes ();
	}
	
	void launchSpikes() {
		if (SaveManager.Instance.GetUpgradeForUnit(11, 0) > 0) {
			// By default, four spikes start at 45 degrees; 360/4 = 90 gives 45, 135, 225 and 315.
			// Slot 2 changes this to six spikes from 0 degrees, spaced 360/6 = 60 apart.
			int jumps = 4;
			int offset = 45;

			if (SaveManager.Instance.GetUpgradeForUnit(11, 2) > 0) {
				jumps = 6;
				offset = 0;
			}

			for (int i = 0; i < jumps; i++) {
				float angle = offset + ((360 / jumps) * i);
				jumpSpike (Mathf.Deg2Rad * angle);
			}
		}
	}

	/// <summary>
	/// Here angle is in radians. Each spike starts at the unit's sprite offset, is parented under
	/// GameStage, and flies straight out without gravity.
	/// </summary>
	void jumpSpike(float angle) {
		float x = transform.position.x + _spriteOffset.x;
		float y = transform.position.y + _spriteOffset.y;
		
		float cosAngle = Mathf.Cos(angle);
		float sinAngle = Mathf.Sin(angle);
		GameObject bullet = (GameObject) Instantiate(
			_bulletPrefab, 
			new Vector3(x, y, 0), 
			transform.rotation);
		bullet.transform.SetParent(GameObject.Find("GameStage").transform);

		// This turn of angle plus a quarter turn is undone by the quarter-turn back below, so the
		// net rotation equals angle.
		bullet.transform.RotateAroundLocal(Vector3.forward, angle + Mathf.PI/2);

		CollisionControl2D col = bullet.GetComponent<CollisionControl2D>();
		Bullet b = bullet.GetComponent<Bullet>();
		col.setUseGravity(false);
		// The velocity splits TotalBulletSpeed along the angle; at 45 degrees, each axis gets
		// about 0.707 times the speed.
		col.AddVelocity(new Vector3(cosAngle * TotalBulletSpeed(), sinAngle * TotalBulletSpeed()));
		b.Source = gameObject;
		b.SourceShoot(this);
		// Spike lifetime does not come from BulletLife; it is 0.3 plus 0.3 per slot-1 level, so
		// level 2 gives 0.9.
		b.TimeOut = 0.3f + (0.3f * SaveManager.Instance.GetUpgradeForUnit(11, 1));
		b.Damage = TotalDamage();
		b.Target = _currentTarget;
		b.Homing = 1f ;
		b.Intercept = BulletIntercept;
		b.HP = BulletHP;
		b.Explosion = _explodeParticle;
		b.SfxExplode = _hitAudio;
		

		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		bullet.GetComponent<Bullet> ().SpriteAngle = -90f;
		bullet.GetComponent<SpriteRenderer> ().sprite = _spriteBullet;
		Bullet bull = bullet.GetComponent<Bullet> ();
		bull.ParticleSmoke.Stop ();
		bull.ParticleSmoke.Clear();			
		bull.ParticleTrail.Stop ();
		bull.ParticleTrail.Clear();
		
		GameObject glow = bullet.transform.Find ("Glow").gameObject;
		GOMacros.SetColor (glow, 255,128,0, 255);
		GOMacros.SetScale (glow, 1.5f, 0.75f, 1f);
		glow.transform.localPosition = new Vector3 (0.5f, 0f);
		
		bullet.GetComponent<Bullet>().SourceShoot(this);
		// Spikes end at 0.7 scale, which makes them smaller than the razor shots.
		GOMacros.SetScale (bullet, 0.7f, 0.7f, 0.7f);
	}

	public override void ModifyImpact(ParticleSystem particle) {
		if (particle == null) {
			return;
		}

		// Using a 3 by 3 texture sheet gives nine animation frames. The burst below emits exactly
		// one particle at time zero.
		particle.startSize = 2.5f; 
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		var tsa = particle.textureSheetAnimation;
		tsa.enabled = true;
		tsa.numTilesX = 3;
		tsa.numTilesY = 3;

		var em = particle.emission;
		em.SetBursts(new [] {
			new ParticleSystem.Burst(0f, 1, 1)
		});

		ParticleSystem sparks = particle.gameObject.transform.Find ("Sparks").GetComponent<ParticleSystem>();
		sparks.startSize *= 0.75f;
		var color = sparks.colorOverLifetime;
		// The sparks stay red for their whole life while alpha fades from 1 to 0.
		Gradient flashing = new Gradient();
		flashing.SetKeys(
			new [] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) }, 
			new [] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
		);
		color.color = flashing;
	}

	override public void OnUnitHit(Bullet bullet, GameObject unit) {
		// The impact spawns at the bullet's position and rotation. It is drawn on the "Animations"
		// sorting layer, and ParticleAutoDestroy is added so the object is removed later.
		GameObject particle = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		particle.transform.SetParent(GameObject.Find("GameStage").transform);
		particle.name = "BulletDestroyParticle";
		ParticleSystem p = particle.GetComponent<ParticleSystem> ();
		ModifyImpact(p);
		p.Play();
		p.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();

		DoKnockback (bullet.gameObject, unit, 5f, 5f, 0.1f);
	}

	override public void OnBulletTimeout(Bullet bullet) {
		// On timeout, the bullet's particle is detached and the bullet is hidden; it is not
		// destroyed here.
		bullet.DetachParticle ();
		GOMacros.SetVisible (bullet.gameObject, false);
	}
}
