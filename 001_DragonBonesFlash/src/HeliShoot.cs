/*
 * Drives an enemy helicopter's homing missile attack. preloadVirtual loads the assets and, before
 * the game starts, instantiates the shoot particle once and destroys it about a frame later. Awake
 * sets the stats and raises homing after base.Awake when HeliLevel is 2 or more. Start scales
 * damage and health with the level and replaces the health-damage handler. Each shot shows a
 * muzzle particle on the side facing the target and plays the Shoot animation 0.8 seconds later.
 */
using UnityEngine;

public class HeliShoot : ShootBase {
    private Sprite _spriteBullet;

    private Object _particleShoot;

    protected override void preloadVirtual() {
        _spriteBullet = null;
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Enemies/heliMissile");
        if (!GameManager.Instance.GameStarted) {
            GameObject PreExplosion = Instantiate(_particleShoot) as GameObject;
            // Removing the AudioSource keeps this warm-up copy silent.
            Destroy(PreExplosion.GetComponent<AudioSource>());
            Destroy(PreExplosion,0.016f);
        }
    }

    // Use this for initialization
    void Awake () {
		FireRate = 1.5f;
		Burst = 1;
		Cooldown = 1.5f;		
		BulletLife = 2;		
		BulletSpeed = 4;
        BulletHoming = 1f;
        BulletRecoil = 45f;
        BulletIntercept = false;
        TargetRange = 10f;
		TargetArc = 180f;
        Damage = 10;
        ShotOrigin.Add(new Vector3(0.25f, -1f, 0));

        base.Awake();

        if (GameManager.Instance.HeliLevel >= 2) {
            BulletHoming = 1.66f;
        }
    }

	// Use this for initialization
	void Start () {
        base.Start();
        // For example, HeliLevel 2 gives 10 + 16 = 26 damage, and a LevelScale of 7 gives
        // floor(7/3) = 2, so 10 extra health.
        Damage += GameManager.Instance.HeliLevel * 8;
        Entity en = gameObject.GetComponent<Entity>();
        en.health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3) * 5);
        gameObject.GetComponent<Entity>().ResetEntity();
        // Removes a handler bound to the base implementation and adds this class's override, which
        // is empty, so health damage triggers no reaction from this shooter.
        gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
        gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
    }

    // Update is called once per frame
    void Update () {
        
	}

    void FixedUpdate() {
        base.FixedUpdate();
    }

    public override void OnBeforeShoot(Vector3 origin) {
        float sx = gameObject.transform.position.x + _spriteOffset.x;
        float sy = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 toffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float tx = _currentTarget.transform.position.x + toffset.x;
        float ty = _currentTarget.transform.position.y + toffset.y;
        float angle = Mathf.Atan2(ty - sy, tx - sx);
        // The sign of cos(angle) mirrors the muzzle offset toward the target. For example, origin
        // (0.25, -1) with the target on the left gives sx = _spriteOffset.x - 0.25. _currentTarget
        // must be set before this runs.
        sx = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        sy = _spriteOffset.y + origin.y;

        //Entry VFX Start
        GameObject ImpactEffect = Instantiate(_particleShoot) as GameObject;
        ImpactEffect.transform.SetParent(gameObject.transform);
        // The position is local because the particle is parented to the helicopter and follows it.
        ImpactEffect.transform.localPosition = new Vector3(sx,sy);
        ImpactEffect.name = "EnemyShootParticle";
        ParticleSystem PImpact = ImpactEffect.GetComponent<ParticleSystem>();
        PImpact.Play();
        PImpact.GetComponent<Renderer>().sortingLayerName = "Animations";
        ImpactEffect.AddComponent<ParticleAutoDestroy>();

		LeanTween.delayedCall(0.8f, ()=>{
			PlayShootAnimator ("Shoot");
		});
    }

    protected override void modifyBullet(GameObject bullet) {
        bullet.transform.RotateAroundLocal(Vector3.forward, -90f * Mathf.Deg2Rad);
        Bullet blt = bullet.GetComponent<Bullet>();
        blt.SpriteAngle = -90f;
        // The sprite is cleared, and the runtime animator supplies the missile's look.
        blt.SprRenderer.sprite = _spriteBullet;
        blt.Anim.enabled = true;
        blt.Anim.runtimeAnimatorController = _bulletAnimator;
        AudioManager.Instance.PlayOneShot(_fireAudio,0.5f);
    }

    public override void EntityOnHealthDamage(Bullet bullet){
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit) {
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
