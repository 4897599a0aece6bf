/*
 * Sets up Eddie's shot stats and the Awake upgrades of unit 0 before base.Awake. Start adds the
 * damage, shield, health and range upgrades and then calls ResetEntity. Shots use a green animator
 * with their smoke and trail cleared. A timeout hides the bullet. A unit hit spawns a green impact
 * and knocks the unit back.
 */
using UnityEngine;

// For Eddie, the first alien: a short green blaster
public class EddieShoot : ShootBase {

	private UnityEngine.Object _particleHit;

	protected override void preloadVirtual() {
		this._fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle");
		this._hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle_hit");
		this._bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		this._impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
		this._particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

		// Before the game starts, one impact is spawned without its AudioSource and destroyed
		// after 0.016 s.
		if(!GameManager.Instance.GameStarted) {
			GameObject object_hit = (GameObject)GameObject.Instantiate(this._particleHit);
			GameObject.Destroy(object_hit.GetComponent<AudioSource>());
			GameObject.Destroy(object_hit, 0.016f);
		}
	}

	void Awake () {

		this.FireRate = 0.3f;
		this.Burst = 2;
		this.Cooldown = 0.8f;
		this.BulletLife = 1.2f;
		this.BulletSpeed = 9;
		this.BulletHoming = 0;
		this.BulletRecoil = 5;
		this.BulletIntercept = false;
		this.TargetRange = 5;
		this.TargetArc = 90;
		this.Damage = 2;

		this.ShotOrigin.Add (new Vector3 (0.5f,-0.6f,0));
		this.Multishots.Add (0);

		//upgrade path 1
		if (SaveManager.Instance.GetUpgradeForUnit (0, 0) > 0) {
			// The first upgrade path lets the shots use Intercept.
			this.BulletIntercept = true;
		}
		//upgrade path 2
		if (SaveManager.Instance.GetUpgradeForUnit (0, 1) > 0) {
			// Paths 2 and 3 each add one shot, so Burst rises from 2 to at most 4.
			this.Burst += 1;
		}
		//upgrade path 3
		if (SaveManager.Instance.GetUpgradeForUnit (0, 2) > 0) {
			this.Burst += 1;
		}

		base.Awake ();

		this._shotDelay = 0.016f;
	}

	// Use this for initialization
	void Start () {

		base.Start ();

		//upgrade path 4
		this.Damage += 2*SaveManager.Instance.GetUpgradeForUnit(0,3);
		//upgrade path 5
		Entity entity = base.gameObject.GetComponent<Entity> ();
		// Shield and health each gain 3 per upgrade level; for example, level 2 adds 6.
		entity.shield += 3*SaveManager.Instance.GetUpgradeForUnit(0,4);
		//upgrade path 6
		entity.health += 3*SaveManager.Instance.GetUpgradeForUnit(0,5);
		//upgrade path 7
		this.TargetRange += 1*SaveManager.Instance.GetUpgradeForUnit(0,6);

		// ResetEntity is called after the shield and health changes.
		base.gameObject.GetComponent<Entity> ().ResetEntity ();
	}

	// Update is called once per frame
	void Update () {

	}

	void FixedUpdate() {
		base.FixedUpdate ();
	}

	protected override void modifyBullet(GameObject bullet) {
		AudioManager.Instance.PlayOneShot(this._fireAudio, 0.5f);

		bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90); //-90 deg

		Bullet bulletObject = bullet.GetComponent<Bullet>();
		bulletObject.SpriteAngle = -90;

		bulletObject.Anim.enabled = true;
		bulletObject.Anim.runtimeAnimatorController = this._bulletAnimator;

		// Stop and Clear leave this blaster's shots with no smoke or trail.
		bulletObject.ParticleSmoke.Stop();
		bulletObject.ParticleSmoke.Clear();
		bulletObject.ParticleTrail.Stop();
		bulletObject.ParticleTrail.Clear();

		base.gameObject.GetComponent<CharControl> ().AnimateSpriteState ("Shoot");

		GameObject glow = bullet.transform.Find("Glow").gameObject;
		// The glow is moved ahead of the bullet, recoloured and shrunk to 0.6.
		glow.transform.localPosition = new Vector3(0.3f, 0, 0);
		GOMacros.SetColor(glow, 0,255,  0, 128);
		GOMacros.SetScale(glow, 0.6f, 0.6f, 1f);
	}

	public override void ModifyImpact(ParticleSystem particle) {

		// The impact uses a 3 by 2 tile sheet with this unit's material, at size 2.
		particle.startSize = 2f;
		particle.GetComponentInChildren<ParticleSystemRenderer> ().material = this._impactMaterial;
		ParticleSystem.TextureSheetAnimationModule tex = particle.textureSheetAnimation;
		tex.numTilesX = 3;
		tex.numTilesY = 2;
	}

	public override void OnBulletTimeout (Bullet bullet) {

		bullet.DetachParticle ();
		// Bullet destroys the object right after this callback, so hiding it is all that is
		// needed.
		GOMacros.SetVisible(bullet.gameObject, false);

	}

	public override void OnUnitHit(Bullet bullet, GameObject unit) {

		// The impact is placed at the bullet and parented to GameStage, which must exist.
		// ParticleAutoDestroy handles its removal.
		GameObject object_hit = Instantiate (this._particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		object_hit.transform.SetParent(UnityEngine.GameObject.Find ("GameStage").transform);
		object_hit.name = "BulletDestroyParticle";

		ParticleSystem particle = object_hit.GetComponent<ParticleSystem> ();
		this.ModifyImpact (particle);
		particle.Play ();
		particle.GetComponent<Renderer> ().sortingLayerName = "Animations";

		object_hit.AddComponent<ParticleAutoDestroy>();

		// The unit is knocked back with a strength of 3 on both axes for 0.1.
		this.DoKnockback(bullet.gameObject, unit, 3, 3, 0.1f);
	}
}
