/*
 * Fires bursts of homing missiles and caps how many can be in flight at once. Awake sets the stats
 * and applies saved upgrades 0 to 3 for unit 2, and Start applies upgrades 4 to 6 and then resets
 * the Entity. modifyBullet styles each missile and records it in _activeMissiles. FixedUpdate
 * prunes destroyed entries and, once the count reaches Burst times the Multishots count, resets
 * the fire counters every tick until every missile is gone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissilesShoot : ShootBase {
        
	private UnityEngine.Object _missileTrail;

    /// <summary>
    /// Holds missiles that have been fired and not yet destroyed. Destroyed entries are removed in
    /// each FixedUpdate.
    /// </summary>
    private List<GameObject> _activeMissiles;
    /// <summary>
    /// Set when the in-flight cap is reached, and cleared only once the list is empty.
    /// </summary>
    private bool _atMaxMissiles;

	protected override void preloadVirtual() {		
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_yellow/Missile_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_rocketeer_impact");
		_missileTrail = AssetManager.Instance.Load("Jetpack");
		// Before the game starts, one trail is instantiated and then destroyed about a frame
		// later.
		if (!GameManager.Instance.GameStarted) {
			//PreLoad Trail Particle
			GameObject PreTrail = Instantiate(_missileTrail) as GameObject;
			Destroy(PreTrail,0.016f);
		}
	}

    // Use this for initialization
    private void Awake () {
		FireRate = 0.4f;
		Burst = 3;
		Cooldown = 1;		
		BulletLife = 2.5f;		
		BulletSpeed = 5;
		BulletHoming = 3f;
		BulletRecoil = 45f;
        BulletIntercept = false;
        TargetRange = 6f;
		TargetArc = 90;
		Multishots.Add(25); // left and right
		ShotOrigin.Add(new Vector3(-0.25f, -0.2f));
		Damage = 3;

		// upgrades
		if (SaveManager.Instance.GetUpgradeForUnit(2, 0) > 0) {
			// Upgrades 0 and 1 each add one missile per burst, which takes Burst from 3 to 5.
			Burst += 1;
		}		
		if (SaveManager.Instance.GetUpgradeForUnit(2, 1) > 0) {
			Burst += 1;		
		}
		// Upgrade 2 adds a second spread angle together with a matching ShotOrigin entry.
		if (SaveManager.Instance.GetUpgradeForUnit(2, 2) > 0) {
			Multishots.Add (55);
			ShotOrigin.Add(new Vector3(-0.25f, -0.2f));		
		}							
		if (SaveManager.Instance.GetUpgradeForUnit(2, 3) > 0) {
			Cooldown = 0.6f;
		}

        base.Awake();
        _activeMissiles = new List<GameObject>();
        _atMaxMissiles = false;

        // delay between multishots
        _shotDelay = 0.016f;
    }
	
	// Use this for initialization
	private void Start () {
		base.Start ();		
		// Each level of upgrade 4 adds 2 damage, each level of upgrade 5 adds 3 health and each
		// level of upgrade 6 adds 1 range.
		Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(2, 4);
		Entity en = gameObject.GetComponent<Entity>();
		en.health += 3 * SaveManager.Instance.GetUpgradeForUnit(2, 5);
        TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit(2, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

	// Update is called once per frame
	private void Update () {}

	private void FixedUpdate(){
        
        // The index advances only when nothing is removed, so runs of consecutive destroyed
        // missiles are all caught. Unity reports destroyed objects as null.
        for (int i = 0; i < _activeMissiles.Count; ) {
            if (_activeMissiles[i] == null) {
                _activeMissiles.RemoveAt(i);
            } else {
                i++;
            }
        }
        _activeMissiles.TrimExcess();

        // For example, Burst 5 with two Multishots entries gives a cap of 10. Once the cap is hit,
        // the flag stays set until all 10 missiles are gone, not just one of them.
        if (_activeMissiles.Count >= Burst * Multishots.Count) {
            _atMaxMissiles = true;
        }

        if (_activeMissiles.Count == 0 && _atMaxMissiles) {
            _atMaxMissiles = false;
        }

        // While capped, this resets the base class's rate, cooldown and burst counters each tick,
        // just before base.FixedUpdate runs.
        if (_atMaxMissiles) {
            _currentRate = 0f;
            _currentCooldown = 0f;
            _currentBurst = 0f;
        }

        base.FixedUpdate ();
	}		

    protected override void modifyBullet(GameObject bullet) {        
        bullet.transform.RotateAroundLocal(Vector3.forward, -90f * Mathf.Deg2Rad);
        Bullet blt = bullet.GetComponent<Bullet>();
        blt.SpriteAngle = -90f;
        blt.Anim.enabled = true;
        blt.Anim.runtimeAnimatorController = _bulletAnimator;

        ParticleSystem smk = blt.ParticleSmoke;
        // ParticleSystem modules are handles onto the system, so setting the rate on this local
        // copy still changes the smoke emission.
        ParticleSystem.EmissionModule emission = smk.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(10);
        smk.startColor = new Color(1f, 0.55f, 0f, 1f);
        smk.startLifetime = 0.75f;
        ParticleSystem trl = blt.ParticleTrail;
        trl.startColor = new Color(1f, 0.55f, 0f, 1f);        

		AudioManager.Instance.PlayOneShot(_fireAudio,0.25f);
		gameObject.GetComponent<CharControl> ().AnimateSpriteState ("Shoot");

        // Every fired missile is tracked here so FixedUpdate can enforce the cap.
        _activeMissiles.Add(bullet);

        GameObject gl = bullet.transform.Find("Glow").gameObject;
        gl.transform.localPosition = new Vector3(0.05f, 0.05f, 0);
        GOMacros.SetColor(gl, 171, 255, 0, 128);
        GOMacros.SetScale(gl, 0.3f, 0.3f, 1);

        // Missiles heading left get their sprite flipped vertically.
        if (bullet.GetComponent<CollisionControl2D>().GetVelocity().x < 0) {
            bullet.GetComponent<SpriteRenderer>().flipY = true;
        }

        GOMacros.SetScale(bullet, 1.5f, 1.5f, 1.5f);
    }
    
    public override void ModifyImpact(ParticleSystem particle) {
		particle.startSize = 3.5f;		
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		// Sets 2 by 3 tiles on the texture sheet that is used with _impactMaterial.
		var tsa = particle.textureSheetAnimation;
		tsa.numTilesX = 2;
		tsa.numTilesY = 3;
		//isolate the sparks and colour them yellow		
		GameObject spark = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().gameObject;
		var color_over_lifetime = spark.GetComponent<ParticleSystem>().colorOverLifetime;
		Gradient g = new Gradient();
		g.SetKeys( new GradientColorKey[] { new GradientColorKey(Color.yellow, 0.0f), new GradientColorKey(Color.yellow, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
		color_over_lifetime.color =  g;		
    }        

	public override void OnUnitHit(Bullet bullet, GameObject unit) {
        DoKnockback(bullet.gameObject, unit, 5f, 5f, 0.1f);
    }

    /// <summary>
    /// The particle is detached before the missile object is hidden.
    /// </summary>
    public override void OnBulletTimeout(Bullet bullet) {
        bullet.DetachParticle();
        GOMacros.SetVisible(bullet.gameObject, false);
    }
}
