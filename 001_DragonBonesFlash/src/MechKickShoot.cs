/*
 * Turns ShootBase into a short-range kick: the shot is an invisible, zero-damage bullet with a
 * very short life and strong homing, and any unit it touches is launched up and away. Awake sets
 * these stats. Start swaps the health-damage handler for an empty override. OnBeforeShoot plays
 * the KickAim animation and modifyBullet plays Kick.
 */
using UnityEngine;
using System;

public class MechKickShoot : ShootBase {

	private UnityEngine.Object _particleShoot;
	private UnityEngine.Object _particleHit;
        
	protected override void preloadVirtual() {		
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
	}

    // Use this for initialization
    private void Awake () {
		FireRate = 0.8f;
		Burst = 1;
		Cooldown = 0.8f;		
		// The tiny life together with TargetRange 2.25 keeps the hit close to the unit. Damage is
		// 0, so the whole effect comes from OnUnitHit.
		BulletLife = 0.075f;		
		BulletSpeed = 8;
		BulletHoming = 20f;
        BulletIntercept = false;
        TargetRange = 2.25f;
		TargetArc = 180;
		Damage = 0;
		ShotOrigin.Add(new Vector3(1.0f, -0.5f, 0));
        
        base.Awake();
        _shotDelay = 0.16f;
    }
	
	// Use this for initialization
	private void Start () {
		base.Start ();
		// Removes a handler bound to the base implementation and adds the empty override below, so
		// health damage triggers nothing here.
		base.gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
		base.gameObject.GetComponent<Entity> ().EntityOnHealthDamage += EntityOnHealthDamage;		
	}
	
	// Update is called once per frame
	private void Update () {
		
	}
	
	private void FixedUpdate(){
		base.FixedUpdate ();
	
	}	

    public override void OnBeforeShoot(Vector3 origin) {
        
        //set origin to muzzle of gun.
        float sx = gameObject.transform.position.x + _spriteOffset.x;
        float sy = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 toffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float tx = _currentTarget.transform.position.x + toffset.x;
        float ty = _currentTarget.transform.position.y + toffset.y;
        float angle = Mathf.Atan2(ty - sy, tx - sx);
        sx = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        sy = _spriteOffset.y + origin.y;                

		PlayShootAnimator ("KickAim");       
	}

    public override void OnAfterShoot() {
    }

    protected override void modifyBullet(GameObject bullet) {
        bullet.transform.RotateAroundLocal(Vector3.forward, -90f * Mathf.Deg2Rad);
        bullet.GetComponent<Bullet>().SpriteAngle = -90f;
        bullet.GetComponent<SpriteRenderer>().sprite = null;

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		PlayShootAnimator ("Kick");

        bullet.GetComponent<Bullet>().SourceShoot(this);
    }

    /// <summary>
    /// Only units with a CollisionControl2D are moved. Horizontal speed is 12 times the cosine of
    /// the angle from this unit's sprite centre to the target's, and vertical speed is always 16.
    /// For example, a target straight to the right gets (12, 16), and one up-left at 135 degrees
    /// gets about (-8.5, 16).
    /// </summary>
    public override void OnUnitHit(Bullet bullet, GameObject unit) {
        CollisionControl2D cc = unit.GetComponent<CollisionControl2D>();
        if (cc != null) {
            float sx = gameObject.transform.position.x + _spriteOffset.x;
            float sy = gameObject.transform.position.y + _spriteOffset.y;
            Vector2 toffset = TargetFunctions.getSpriteOffset(unit);
            float tx = unit.transform.position.x + toffset.x;
            float ty = unit.transform.position.y + toffset.y;
            float angle = Mathf.Atan2(ty - sy, tx - sx);            
            cc.setVelocityX(12.0f * Mathf.Cos(angle));
            cc.setVelocityY(16.0f);
            // Characters also get a 0.55 knockback through CharControl.
            if (unit.GetComponent<CharControl>()) {
                unit.GetComponent<CharControl>().AddKnockback(0.55f);
            }
        }
    }
    
	public override void EntityOnHealthDamage(Bullet bullet){
    }		
}
