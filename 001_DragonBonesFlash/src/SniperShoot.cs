/*
 * Sets up ShootBase as a slow, long-range single shot: 8 damage, a 10-unit range and a 60-degree
 * arc. Awake fixes the stats and the shape upgrades before base.Awake. Start adds level-scaled
 * damage, health and range afterwards. The hooks restyle each bullet, build the impact effect and
 * knock the hit unit back.
 */
using UnityEngine;

// For Sniper class-type units: slow, long-range, heavy shots
public class SniperShoot : ShootBase {

	private UnityEngine.Object _particleHit;

	protected override void preloadVirtual() {
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_energy_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

		// Makes a silent warm-up impact only while the game has not started, and destroys it after
		// 0.016 s.
		if (!GameManager.Instance.GameStarted) {
			GameObject PreHit = Instantiate(_particleHit) as GameObject;
			Destroy(PreHit.GetComponent<AudioSource>());
			Destroy(PreHit, 0.016f);
		}
	}

	// Use this for initialization
	private void Awake () {
		FireRate = 0.3f;
		Burst = 1;
		Cooldown = 2f;
		BulletLife = 1f;
		BulletSpeed = 20;
		BulletHoming = 0f;
		BulletRecoil = 0f;
		BulletIntercept = false;
		TargetRange = 10f;
		TargetArc = 60;
		Damage = 8;
		Multishots.Add(0);
		ShotOrigin.Add(new Vector3(0.9f, -0.4f, 0));

		// upgrades
		if (SaveManager.Instance.GetUpgradeForUnit(4, 0) > 0) {
			// The two cooldown upgrades stack: 1.2 minus 0.4 gives 0.8 s. With only the second, 2
			// - 0.4 gives 1.6 s.
			Cooldown = 1.2f;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(4, 1) > 0) {
			// A second shot follows the first after FireRate (0.3 s), and only then does the
			// cooldown restart.
			Burst += 1;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(4, 2) > 0) {
			// Adds a second bullet 10 degrees off the aim, mirrored by facing, from the same
			// muzzle. base.Awake then adds no default multishot.
			Multishots.Add(10);
			ShotOrigin.Add(new Vector3(0.9f, -0.4f, 0));
		}
		if (SaveManager.Instance.GetUpgradeForUnit(4, 3) > 0) {
			Cooldown -= 0.4f;
		}

		// base.Awake resets _shotDelay, which is why it is assigned again just below.
		base.Awake();

		// delay between multishots
		_shotDelay = 0.016f;
	}

	// Use this for initialization
	private void Start () {
		base.Start ();
		// Each upgrade level gives +2 damage, +3 health and +1 range. findTarget reads TargetRange
		// on each search, so the longer range applies at once.
		Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(4, 4);
		Entity en = gameObject.GetComponent<Entity>();
		en.health += 3 * SaveManager.Instance.GetUpgradeForUnit(4, 5);
		TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit(4, 6);
		gameObject.GetComponent<Entity>().ResetEntity();
	}

	// Update is called once per frame
	private void Update () {}

	private void FixedUpdate(){
		base.FixedUpdate ();
	}

	protected override void modifyBullet(GameObject bullet) {
		// Turns the bullet back 90 degrees, converted to radians, which is the same angle
		// SpriteAngle records.
		bullet.transform.RotateAroundLocal(Vector3.forward, -90f * Mathf.Deg2Rad);
		Bullet blt = bullet.GetComponent<Bullet>();
		blt.SpriteAngle = -90f;
		blt.Anim.enabled = true;
		blt.Anim.runtimeAnimatorController = _bulletAnimator;

		blt.ParticleSmoke.Stop();
		blt.ParticleSmoke.Clear();
		// Only the smoke is stopped. The trail keeps running, tinted cyan.
		blt.ParticleTrail.startColor = Color.cyan;

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		gameObject.GetComponent<CharControl> ().AnimateSpriteState ("Shoot");

		GameObject gl = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(gl, 0, 200, 255, 128);
		GOMacros.SetScale(gl, 1f, 0.5f, 1);

		// Stretches the whole bullet 1.5 wide by 2 tall.
		GOMacros.SetScale(bullet, 1.5f, 2f, 1);
	}

	public override void ModifyImpact(ParticleSystem particle) {
		particle.startSize = 3f;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		var tsa = particle.textureSheetAnimation;
		tsa.numTilesX = 3;
		tsa.numTilesY = 2;
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		GameObject ImpactEffect = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		ImpactEffect.transform.SetParent(GameObject.Find("GameStage").transform);
		ImpactEffect.name = "BulletDestroyParticle";
		ParticleSystem PImpact = ImpactEffect.GetComponent<ParticleSystem>();
		// Styled before Play, so size 3 and the energy material show from the first frame.
		ModifyImpact(PImpact);
		PImpact.Play();
		PImpact.GetComponent<Renderer>().sortingLayerName = "Animations";
		ImpactEffect.AddComponent<ParticleAutoDestroy>();

		// Knockback of 6 sideways and 4 up, lasting 0.1 s.
		DoKnockback(bullet.gameObject, unit, 6f, 4f, 0.1f);
	}

	public override void OnBulletTimeout(Bullet bullet) {
		// Timed-out bullets are hidden and their particle detached.
		bullet.DetachParticle();
		GOMacros.SetVisible(bullet.gameObject, false);
	}
}
