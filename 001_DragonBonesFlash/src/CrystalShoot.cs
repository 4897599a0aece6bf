/*
 * Sets the shot stats and the Awake upgrades of unit 9 before base.Awake runs. Start then adds the
 * stat upgrades and calls ResetEntity. Each crystal is fired on an arc under gravity. Every ending
 * calls crystalBlast: a unit hit, a destructible hit, a wall, or a timeout. crystalBlast damages
 * targets within _aoe of the crystal.
 */
using UnityEngine;

// For Bomb class-type units: lobbed crystals that burst wherever they land
public class CrystalShoot : ShootBase {

	private UnityEngine.Object _particleBlast;
	private float _aoe;

	protected override void preloadVirtual() {
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");
		_particleBlast = AssetManager.Instance.Load("YellowExplosion");

		// Before the game starts, a blast is spawned once and destroyed after 0.016 s.
		if (!GameManager.Instance.GameStarted) {
			GameObject PreBlast = Instantiate(_particleBlast) as GameObject;
			Destroy(PreBlast, 0.016f);
		}
	}

	// Use this for initialization
	private void Awake () {
		FireRate = 0.5f;
		Burst = 1;
		Cooldown = 1.5f;
		BulletLife = 2f;
		BulletSpeed = 6;
		BulletHoming = 0f;
		BulletRecoil = 10f;
		BulletIntercept = false;
		TargetRange = 6f;
		TargetArc = 120;
		Damage = 4;
		ShotOrigin.Add(new Vector3(0.3f, 0f, 0));
		_aoe = 1.5f;

		// upgrades
		if (SaveManager.Instance.GetUpgradeForUnit(9, 0) > 0) {
			// The first upgrade widens the blast radius from 1.5 to 2.5.
			_aoe = 2.5f;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(9, 1) > 0) {
			Burst += 1;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(9, 2) > 0) {
			Burst += 1;
		}

		base.Awake();

		// delay between multishots
		_shotDelay = 0.016f;
	}

	// Use this for initialization
	private void Start () {
		base.Start ();
		// For example, upgrade levels 2 and 1 on these paths give 4 + 4 + 2 = 10 damage.
		Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(9, 3);
		Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(9, 4);
		Entity entity = gameObject.GetComponent<Entity>();
		entity.health += 3 * SaveManager.Instance.GetUpgradeForUnit(9, 5);
		TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit(9, 6);
		// ResetEntity is called after the health change.
		gameObject.GetComponent<Entity>().ResetEntity();
	}

	// Update is called once per frame
	private void Update () {}

	private void FixedUpdate(){
		base.FixedUpdate ();
	}

	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90);
		Bullet bulletObject = bullet.GetComponent<Bullet>();
		bulletObject.SpriteAngle = -90f;
		bulletObject.Anim.enabled = true;
		bulletObject.Anim.runtimeAnimatorController = _bulletAnimator;
		bulletObject.ParticleSmoke.startColor = Color.magenta;
		bulletObject.ParticleTrail.startColor = Color.magenta;

		// lobbed in an arc
		CollisionControl2D collision = bullet.GetComponent<CollisionControl2D>();
		collision.setUseGravity(true);
		collision.jumpHeight = 2;
		collision.timeToApex = 0.6f;
		collision.calculateGravity();
		// calculateGravity turns jumpHeight and timeToApex into gravity and jumpVelocity, and that
		// upward velocity is then added to the shot.
		collision.AddVelocity(new Vector3(0, collision.jumpVelocity));

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.4f);
		gameObject.GetComponent<CharControl> ().AnimateSpriteState ("Shoot");
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		// Setting HP to 0 makes Bullet explode at its final HP check, after it has dealt its own
		// damage.
		bullet.HP = 0;
		crystalBlast(bullet, unit);
	}

	public override void OnDestHit(Bullet bullet, GameObject dest) {
		bullet.HP = 0;
		crystalBlast(bullet, null);
	}

	public override void OnBulletDestroyed(Bullet bullet) {
		crystalBlast(bullet, null);
	}

	public override void OnBulletTimeout(Bullet bullet) {
		crystalBlast(bullet, null);
	}

	// Damages everything around the crystal but the unit it hit, which takes the bullet itself
	private void crystalBlast(Bullet bullet, GameObject unit) {
		// Only colliders in the shooter's target layers within _aoe of the crystal are found.
		Collider2D[] hits = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(gameObject));
		foreach (Collider2D hit in hits) {
			Entity entity = hit.GetComponent<Entity>();
			// The unit struck directly is skipped because Bullet damages it right after this
			// callback. Entities with no health left are skipped too.
			if (hit.gameObject != unit && entity != null && entity.GetHealth() > 0) {
				entity.TakeDamage(bullet.Damage, bullet, gameObject);
				DoKnockback(bullet.gameObject, hit.gameObject, 4f, 4f, 0.1f);
			}
		}
		bullet.DetachParticle();

		GameObject blast = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
		blast.name = "EnergyBlastParticle";
		// The blast effect is scaled to match the damage radius.
		GOMacros.SetScale(blast, _aoe, _aoe, _aoe);
		Destroy(blast, 3f);
	}
}
