/*
 * Sets up ShootBase as an enemy rifle that halts its owner to fire. OnBeforeShoot plays a muzzle
 * flash and asks the AI to stop, the base then spawns the shots, and OnAfterShoot lets the AI move
 * again. Burst, damage and health grow with GameManager values read in Awake and Start.
 */
using UnityEngine;

// For soldier enemies: a rifle that stops them to fire, stronger with GameManager.SoldierLevel
public class SoldierShoot : ShootBase {
    private Sprite _spriteBullet;

    private Object _particleShoot;

    protected override void preloadVirtual() {
        // The bullet sprite stays null. modifyBullet assigns this null to each bullet's renderer.
        _spriteBullet = null;
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");
        if (!GameManager.Instance.GameStarted) {
            GameObject PreShoot = Instantiate(_particleShoot) as GameObject;
            Destroy(PreShoot.GetComponent<AudioSource>());
            Destroy(PreShoot,0.016f);
        }
    }

    // Use this for initialization
    void Awake () {
		FireRate = 0.3f;
		Burst = 2;
		Cooldown = 2f;
		BulletLife = 2;
		BulletSpeed = 6;
        BulletHoming = 0f;
        // spawnBullet halves the recoil, giving up to ±5 degrees of spread.
        BulletRecoil = 10f;
        BulletIntercept = false;
        TargetRange = 8f;
		TargetArc = 180f;
        Damage = 5;
        // No multishots are added here, so base.Awake supplies the single 0-degree one.
        ShotOrigin.Add(new Vector3(0.5f, -0.5f, 0));

        base.Awake();

        // This check comes after base.Awake, which leaves Burst alone. At SoldierLevel 2 or more,
        // a burst is three shots 0.3 s apart.
        if (GameManager.Instance.SoldierLevel >= 2) {
            Burst += 1;
        }
    }

	// Use this for initialization
	void Start () {
        base.Start();
        // SoldierLevel 2 turns the base 5 damage into 11.
        Damage += GameManager.Instance.SoldierLevel * 3;
        Entity en = gameObject.GetComponent<Entity>();
        // Health rises in steps of 3: a LevelScale of 7 gives 2 * 3 = 6 extra.
        en.health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3) * 3);
        gameObject.GetComponent<Entity>().ResetEntity();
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
        // This angle only supplies the facing side, so the flash's x offset is mirrored the same
        // way the base mirrors the bullet origin.
        float angle = Mathf.Atan2(ty - sy, tx - sx);
        // sx and sy are now local to the soldier, because the flash is parented to it and follows
        // it.
        sx = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        sy = _spriteOffset.y + origin.y;

        GameObject ShootEffect = Instantiate(_particleShoot) as GameObject;
        ShootEffect.transform.SetParent(gameObject.transform);
        ShootEffect.transform.localPosition = new Vector3(sx,sy);
        ShootEffect.name = "EnemyShootParticle";
        ParticleSystem PShoot = ShootEffect.GetComponent<ParticleSystem>();
        PShoot.Play();
        PShoot.GetComponent<Renderer>().sortingLayerName = "Animations";
        ShootEffect.AddComponent<ParticleAutoDestroy>();

        EnemyAIBase ai = gameObject.GetComponent<EnemyAIBase>();
        if (ai != null) {
            // Paired with ResumeAfterFire in OnAfterShoot. That runs once the multishot loop ends,
            // even when the loop breaks because the target was lost.
            ai.StopAndFire();
        }
        PlayShootAnimator("Shoot");
    }

    protected override void modifyBullet(GameObject bullet) {
        bullet.transform.RotateAroundLocal(Vector3.forward, -90f * Mathf.Deg2Rad);
        Bullet blt = bullet.GetComponent<Bullet>();
        blt.SpriteAngle = -90f;
        blt.SprRenderer.sprite = _spriteBullet;
        blt.Anim.enabled = true;
        blt.Anim.runtimeAnimatorController = _bulletAnimator;
        AudioManager.Instance.PlayOneShot(_fireAudio,0.5f);
        // Every enemy bullet gets its own FlashSpriteColor component.
        bullet.AddComponent<FlashSpriteColor>();
    }

    public override void OnAfterShoot() {
        EnemyAIBase ai = gameObject.GetComponent<EnemyAIBase>();
        if (ai != null) {
            ai.ResumeAfterFire();
        }
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit) {
        // Knockback of 4 sideways and 4 up, lasting 0.3 s before the unit's control returns.
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
