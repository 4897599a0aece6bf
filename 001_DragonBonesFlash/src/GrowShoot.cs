/*
 * Fires a spinning brick projectile and, when it hits a unit, hits destructible cover or is
 * destroyed, raises a vertical stack of growth obstacles under the impact and knocks back nearby
 * entities. Awake sets the firing stats and applies saved upgrades 0 to 3 for unit 7 before
 * calling base.Awake. Start applies upgrades 4 to 6 after base.Start and then calls ResetEntity.
 * modifyBullet hides the bullet's own sprite and attaches a child Spinner that the spin coroutine
 * turns. createGrowth spawns the obstacles with staggered activation and applies an area
 * knockback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GrowShoot : ShootBase {
    
	public int GrowthNum = 1;
    public int KnockbackForce = 6;
    public float GrowthDuration = 0.75f;

    private float _aoe;

    private UnityEngine.Object _obstacleGrowth;

    protected override void preloadVirtual() {
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
		_bulletSprite = GOMacros.loadSpritefromAtlas(this,"Atlases/Projectiles", "Brick");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_rocketeer_impact");
        _obstacleGrowth = AssetManager.Instance.Load("Growth");
        if (!GameManager.Instance.GameStarted) {
		}
	}
	
	// Use this for initialization
	private void Awake () {
		FireRate = 0.75f;
		Burst = 2;
		Cooldown = 1.25f;		
		BulletLife = 4;		
		BulletSpeed = 7;
		BulletHoming = 0f;
		BulletHP = 1;
        BulletIntercept = false;
        TargetRange = 5f;
		TargetArc = 120f;
        Damage = 3;        
        ShotOrigin.Add(new Vector3(0, 0, 0));
        // Radius of the knockback circle that createGrowth uses.
        _aoe = 2f;
        
        // These assignments replace any inspector values for the three public fields, so the base
        // duration becomes 1.5 rather than the 0.75 field default.
        GrowthNum = 1;

        KnockbackForce = 6;

        GrowthDuration = 1.5f;        

        // upgrades
        if (SaveManager.Instance.GetUpgradeForUnit(7, 0) > 0) {
            GrowthNum = 3;
        }		
		if (SaveManager.Instance.GetUpgradeForUnit(7, 1) > 0) {
            BulletIntercept = true;
        }
        if (SaveManager.Instance.GetUpgradeForUnit(7, 2) > 0) {
            KnockbackForce = 12;            
        }        
        // Each level of upgrade 3 adds 0.75 to the duration. For example, level 2 gives 1.5 + 1.5
        // = 3.0.
        GrowthDuration += 1f * 0.75f * SaveManager.Instance.GetUpgradeForUnit(7, 3);

        base.Awake();

		// delay between multishots
			_shotDelay = 0.016f;
	}
	
	// Use this for initialization
	private void Start () {
		base.Start ();
        // Each level of upgrade 4 adds 2 damage, each level of upgrade 5 adds 3 health and each
        // level of upgrade 6 adds 1 range. ResetEntity is called after the health change.
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(7, 4);
        Entity en = gameObject.GetComponent<Entity>();
        en.health += 3 * SaveManager.Instance.GetUpgradeForUnit(7, 5);
        TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit(7, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

	// Update is called once per frame
	private void Update () {}

	private void FixedUpdate(){
		base.FixedUpdate ();
	}

    protected override void modifyBullet(GameObject bullet) {
        Bullet blt = bullet.GetComponent<Bullet>();
        blt.ParticleSmoke.Stop();
        blt.ParticleSmoke.Clear();
        blt.ParticleTrail.Stop();
        blt.ParticleTrail.Clear();

        blt.Explosion = _enemyImpact;

        AudioManager.Instance.PlayOneShot(_fireAudio, .5f);

        // The collider is fixed at 1 by 1 whatever the sprite size. The root sprite is then
        // cleared, so only the Spinner child shows the brick.
        GOMacros.SetScale(bullet, 1,1,1);
        bullet.GetComponent<SpriteRenderer>().sprite = _bulletSprite;
        Vector3 _usize = bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
        //centre colldier and make it small.        
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1f);

        //disable actual sprite
        bullet.GetComponent<SpriteRenderer>().sprite = null;
        // RotateAroundLocal takes radians, hence the conversion. SpriteAngle is kept at the same
        // -90.
        bullet.transform.RotateAroundLocal(Vector3.forward, -90f * Mathf.Deg2Rad);
        bullet.GetComponent<Bullet>().SpriteAngle = -90f;

        gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");

        GameObject gl = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(gl, 255, 128, 0, 128);
        GOMacros.SetScale(gl, 1.5f, 1.5f, 1);

        // This child carries the visible brick and rotates on its own, separately from the
        // bullet's orientation. The spin coroutine runs until this object is destroyed.
        GameObject spinner = new GameObject();
        spinner.name = "Spinner";
        spinner.transform.SetParent(bullet.transform);
        spinner.transform.localPosition = Vector3.zero;
        spinner.AddComponent<SpriteRenderer>().sprite = _bulletSprite;
        
        spinner.GetComponent<SpriteRenderer>().sortingLayerName = "Animations";
        spinner.GetComponent<SpriteRenderer>().sortingOrder = 1;

        // Only the x velocity at firing time is passed, so each bullet keeps one spin direction
        // for its whole flight.
        StartCoroutine(spin(spinner, bullet.GetComponent<CollisionControl2D>().GetVelocity().x));
    }

    /// <summary>
    /// Turns obj 6 degrees per frame: clockwise (z decreasing) when vel is positive or zero, since
    /// Mathf.Sign(0) is 1, and counter-clockwise when vel is negative. Rotation pauses while this
    /// component is disabled, and the loop ends once Unity reports obj destroyed.
    /// </summary>
    private IEnumerator spin(GameObject obj, float vel) {
        while(obj != null) {
            if (this.enabled) {
                Vector3 euler = obj.transform.eulerAngles;
                euler.z += -6f * Mathf.Sign(vel);
                obj.transform.eulerAngles = euler;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit) {        
        // HP is zeroed here and the growth is spawned directly.
        bullet.HP = 0;        
        createGrowth(bullet);
    }    

    public override void OnDestHit(Bullet bullet, GameObject cover) {        
        bullet.HP = 0;
        createGrowth(bullet);
    }

    public override void OnBulletDestroyed(Bullet bullet) {
        createGrowth(bullet);
    }

    /// <summary>
    /// Growths start 0.5 below the bullet and stack one unit apart, and every piece from one impact
    /// shares the same random Id between 0 and 100. For example, with GrowthNum 3 the pieces sit at
    /// offsets -0.5, 0.5 and 1.5 and appear after 0, 0.16 and 0.32 seconds.
    /// </summary>
    private void createGrowth(Bullet bullet) {
        Vector3 pos = bullet.transform.position - new Vector3(0f, 0.5f, 0f);
        float id = UnityEngine.Random.Range(0f, 100f);
        for (int i = 0; i < GrowthNum; i++) {
            Vector3 g_pos = pos + new Vector3(0, 1f * i, 0);
            GameObject growth = (GameObject)Instantiate(_obstacleGrowth, g_pos, Quaternion.identity, GameObject.Find("GameStage").transform);
            growth.GetComponent<GrowPassive>().Source = this;
            growth.GetComponent<GrowPassive>().Id = id;

            // Each piece stays inactive, with collision off, until its delayed call, so later
            // pieces of the stack do nothing before they appear.
            growth.GetComponent<CollisionControl2D>().enabled = false;
            growth.SetActive(false);

            LeanTween.delayedCall(growth, i * 0.16f, () => {
                growth.SetActive(true);
                growth.GetComponent<CollisionControl2D>().enabled = true;
                // On activation each growth gets an upward velocity of 6.
                growth.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, 6, 0));
            });
        }
        // Knockback is centred on the bullet itself rather than the offset spawn point, uses
        // radius _aoe (2) and the shooter's target mask, and skips colliders without an Entity.
        // Both force arguments get KnockbackForce, which is 6, or 12 with upgrade 2.
        Collider2D[] hits = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(gameObject));
        foreach (Collider2D hit in hits) {
            if (hit.GetComponent<Entity>() != null) {
                DoKnockback(bullet.gameObject, hit.gameObject, KnockbackForce, KnockbackForce, 0.1f);
            }
        }
    }

    public void OnDoubleJump() {       
    }

    public override void ModifyImpact(ParticleSystem particle) {
    }

    /// <summary>
    /// Spawns the _enemyImpact effect at source, parents it to GameStage on the Animations layer,
    /// scales it uniformly and leaves its removal to ParticleAutoDestroy.
    /// </summary>
    public void explodeParticle(GameObject source, float scale) {
        GameObject ImpactEffect = Instantiate(_enemyImpact, source.transform.position, Quaternion.identity) as GameObject;
        ImpactEffect.transform.SetParent(GameObject.Find("GameStage").transform);
        ImpactEffect.name = "BulletDestroyParticle";
        ParticleSystem PImpact = ImpactEffect.GetComponent<ParticleSystem>();
        PImpact.Play();
        PImpact.GetComponent<Renderer>().sortingLayerName = "Animations";
        ImpactEffect.AddComponent<ParticleAutoDestroy>();
        GOMacros.SetScale(ImpactEffect,scale,scale,scale);
    }

}
