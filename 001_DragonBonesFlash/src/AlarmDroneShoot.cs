/*
 * Configures a shooter that lobs energy bullets with gravity, raising damage with the alarm level
 * and health and shield with the level scale. preloadVirtual loads the animator, audio and muzzle
 * particle. Awake fills the ShootBase tuning fields before base.Awake, and Start adjusts them
 * after base.Start. The base per-step logic only runs while _willUpdate is set; OnVisionLocked
 * turns it on and OnVisionLost turns it off. For each shot, OnBeforeShoot places a muzzle particle
 * on the side facing the target, and modifyBullet restyles the bullet and gives it an upward
 * launch.
 */
using UnityEngine;
using Rewired;

public class AlarmDroneShoot : ShootBase {

	private Sprite _spriteBullet;
	private bool _willUpdate;
	private UnityEngine.Object _particleShoot;

	protected override void preloadVirtual() {
		this._spriteBullet = null;

		this._bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");

		this._fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		this._hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		this._particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		// Before play starts, one muzzle particle is spawned with its AudioSource removed so it
		// makes no sound. It is destroyed after 0.016 s, about one frame at 60 fps.
		if(!GameManager.Instance.GameStarted) {
			GameObject object_shoot = (GameObject)GameObject.Instantiate(this._particleShoot);
			GameObject.Destroy(object_shoot.GetComponent<AudioSource>());
			GameObject.Destroy(object_shoot, 0.016f);
		}
		
	}

	void Awake () {

		this.FireRate = 0.2f;
		this.Burst = 2;
		this.Cooldown = 2f;
		this.BulletLife = 4;
		this.BulletSpeed = 4;
		this.BulletHoming = 0;
		this.BulletIntercept = false;
		this.BulletRecoil = 20;
		this.TargetRange = 10;
		this.TargetArc = 360;
		this.Damage = 10;

		this.ShotOrigin.Add (new Vector3 (0, 0, 0));

		base.Awake ();
	}
	
	// Use this for initialization
	void Start () {

		base.Start ();

		// Example: AlarmLevel 2 raises the base Damage of 10 to 20.
		this.Damage += GameManager.Instance.AlarmLevel * 5;

		Entity entity = base.gameObject.GetComponent<Entity> ();
		// The bonus grows in steps of three levels: LevelScale 7 gives Floor(7/3) = 2, so +6
		// health here and +4 shield on the next line. ResetEntity runs after both changes, so it
		// works with the raised values.
		entity.health += (int)(Mathf.Floor (GameManager.Instance.LevelScale () / 3) * 3);
		entity = base.gameObject.GetComponent<Entity> ();
		entity.shield += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3) * 2);
		base.gameObject.GetComponent<Entity> ().ResetEntity ();

		// The removed delegate is bound to the base implementation and the added one to this
		// class's empty override, so health damage triggers nothing from this component. Removing
		// a delegate that was never subscribed does nothing.
		base.gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
		base.gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
		
		this._willUpdate = false;

	}
	
	// Update is called once per frame
	void Update () {

	}

	void FixedUpdate() {
		// While no vision lock is held, base.FixedUpdate is skipped entirely.
		if(this._willUpdate) {
			base.FixedUpdate();
		}
	}

	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90);

		Bullet bulletObject = bullet.GetComponent<Bullet>();
		bulletObject.SpriteAngle = -90;
		// preloadVirtual leaves _spriteBullet null, so the visible frames are left to the animator
		// controller enabled below.
		bulletObject.SprRenderer.sprite = this._spriteBullet;

		bulletObject.Anim.enabled = true;
		bulletObject.Anim.runtimeAnimatorController = this._bulletAnimator;

		bulletObject.ParticleSmoke.startColor = Color.cyan;
		bulletObject.ParticleTrail.startColor = Color.cyan;

		CollisionControl2D collisionControllerObject = bullet.GetComponent<CollisionControl2D>();
		// jumpHeight and timeToApex are set before calculateGravity, and jumpVelocity is read only
		// afterward, so the upward kick follows those two values.
		collisionControllerObject.setUseGravity(true);
		collisionControllerObject.jumpHeight = 3;
		collisionControllerObject.timeToApex = 1.5f;
		collisionControllerObject.calculateGravity();
		collisionControllerObject.AddVelocity(new Vector3(0, collisionControllerObject.jumpVelocity));

		AudioManager.Instance.PlayOneShot(this._fireAudio, 0.5f);

		base.gameObject.AddComponent<FlashSpriteColor>().SetDuration(0.4f);
		bullet.AddComponent<FlashSpriteColor>();
	}

	public override void OnBeforeShoot (Vector3 origin) {
		float x = base.gameObject.transform.position.x + this._spriteOffset.x;
		float y = base.gameObject.transform.position.y + this._spriteOffset.y;

		Vector2 offset = TargetFunctions.getSpriteOffset(this._currentTarget);

		float targetx = this._currentTarget.transform.position.x + offset.x;
		float targety = this._currentTarget.transform.position.y + offset.y;


		float angle = Mathf.Atan2((targety - y), (targetx - x));

		// Only the sign of the cosine is used. A target to the left gives a negative cosine and
		// mirrors origin.x. Mathf.Sign returns 1 for zero, so a target straight above counts as on
		// the right.
		x = this._spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		y = this._spriteOffset.y + origin.y;

		GameObject object_shoot = Instantiate(this._particleShoot) as GameObject;
		// Parenting before setting localPosition makes x and y offsets from the shooter rather
		// than world coordinates.
		object_shoot.transform.SetParent(base.gameObject.transform);
		object_shoot.transform.localPosition = new Vector3(x, y);
		object_shoot.name = "EnemyShootParticle";
		
		ParticleSystem particle = object_shoot.GetComponent<ParticleSystem> ();
		particle.Play ();
		particle.GetComponent<Renderer> ().sortingLayerName = "Animations";
		
		object_shoot.AddComponent<ParticleAutoDestroy>();
	}

	private void OnVisionLost() {
		this._willUpdate = false;
	}

	private void OnVisionLocked() {
		this._willUpdate = true;
	}

	public override void EntityOnHealthDamage (Bullet bullet) {

	}

	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		this.DoKnockback(bullet.gameObject, unit, 4, 4, 0.3f);
	}
}
