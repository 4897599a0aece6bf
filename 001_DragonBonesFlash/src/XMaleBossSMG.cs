/*
 * Drives the boss's SMG. FixedUpdate runs the base shooting loop only while _isActive is set, and
 * _isActive starts true. Before a shot the weapon halts the movement AI and plays a hold pose,
 * then switches to the attack pose 0.66 s later. Each multishot spawns a muzzle effect on the
 * target's side. Bullets are restyled to an animated round without smoke or trail. Hits knock
 * units back, damage to the boss is ignored, and OnAfterShoot resumes movement.
 */
using System;
using UnityEngine;

public class XMaleBossSMG : ShootBase
{
    private void Awake()
    {
        // Configuration is set before base.Awake so it is in place when the base initialises.
        this.FireRate = 1.4f;
        this.Burst = 2f;
        this.Cooldown = 3f;
        this.BulletLife = 2f;
        this.BulletSpeed = 5f;
        this.BulletHoming = 0f;
        this.BulletRecoil = 0f;
        this.BulletIntercept = false;
        this.TargetRange = 9f;
        this.TargetArc = 180f;
        this.Damage = 10;
        // Multishots and Multidelays are filled in matching pairs, five of each, alongside five
        // shot origins that rise in steps of 0.3.
        this.Multishots.Add(-15f);
        this.Multidelays.Add(0.016f);
        this.Multishots.Add(0f);
        this.Multidelays.Add(0.1f);
        this.Multishots.Add(15f);
        this.Multidelays.Add(0.1f);
        this.Multishots.Add(30f);
        this.Multidelays.Add(0.1f);
        this.Multishots.Add(45f);
        this.Multidelays.Add(0.1f);
        this.ShotOrigin.Add(new Vector3(1f, -0.3f, 0f));
        this.ShotOrigin.Add(new Vector3(1f, 0f, 0f));
        this.ShotOrigin.Add(new Vector3(1f, 0.3f, 0f));
        this.ShotOrigin.Add(new Vector3(1f, 0.6f, 0f));
        this.ShotOrigin.Add(new Vector3(1f, 0.9f, 0f));
        base.Awake();
        // Assigned after base.Awake, so these values stand even if the base sets its own there.
        this._shotDelay = 0.66f;
        this._shotClampAngle = 5f;
    }

    private void Start()
    {
        base.Start();
        // Swaps the base damage handler for the empty override below, so damage has no effect on
        // this weapon.
        base.gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
        base.gameObject.GetComponent<Entity>().EntityOnHealthDamage += this.EntityOnHealthDamage;
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        // While inactive the base shooting logic is skipped entirely.
        if (!this._isActive)
        {
            return;
        }
        base.FixedUpdate();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        base.gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        this.PlayShootAnimator("SMGHold");
        // This delay equals the _shotDelay set in Awake.
        LeanTween.delayedCall(0.66f, delegate ()
        {
            this.PlayShootAnimator("SMGAttack");
        });
    }

    public override void OnBeforeMulti(Vector3 origin)
    {
        float spriteCenterX = base.gameObject.transform.position.x + this._spriteOffset.x;
        float spriteCenterY = base.gameObject.transform.position.y + this._spriteOffset.y;
        Vector2 spriteOffset = TargetFunctions.getSpriteOffset(this._currentTarget);
        float targetX = this._currentTarget.transform.position.x + spriteOffset.x;
        float targetY = this._currentTarget.transform.position.y + spriteOffset.y;
        float angle = (float)Math.Atan2(targetY - spriteCenterY, targetX - spriteCenterX);
        // Local offset from the boss with the origin's x mirrored to the target's side, because
        // the particle is parented to the boss.
        spriteCenterX = this._spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        spriteCenterY = this._spriteOffset.y + origin.y;
        GameObject shootParticle = UnityEngine.Object.Instantiate(this._particleShoot) as GameObject;
        shootParticle.transform.SetParent(base.gameObject.transform);
        shootParticle.transform.localPosition = new Vector3(spriteCenterX, spriteCenterY);
        shootParticle.name = "EnemyShootParticle";
        ParticleSystem particles = shootParticle.GetComponent<ParticleSystem>();
        particles.Play();
        particles.GetComponent<Renderer>().sortingLayerName = "Animations";
        shootParticle.AddComponent<ParticleAutoDestroy>();
    }

    protected override void modifyBullet(GameObject bullet)
    {
        bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90);
        Bullet bulletComponent = bullet.GetComponent<Bullet>();
        bulletComponent.SpriteAngle = -90f;
        bulletComponent.SprRenderer.sprite = this._spriteBullet;
        bulletComponent.Anim.enabled = true;
        bulletComponent.Anim.runtimeAnimatorController = this._bulletAnimator;
        // Stopping and clearing the smoke and trail hides the base bullet's effects on this round.
        bulletComponent.ParticleSmoke.Stop();
        bulletComponent.ParticleSmoke.Clear();
        bulletComponent.ParticleTrail.Stop();
        bulletComponent.ParticleTrail.Clear();
        GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);
        AudioManager.Instance.PlayOneShot(this._fireAudio, 0.5f);
        // Each bullet gets its own colour-flash component.
        bullet.AddComponent<FlashSpriteColor>();
    }

    public override void OnAfterShoot()
    {
        base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        this.PlayShootAnimator("SMGIdle");
    }

    public void Activate(bool active)
    {
        // Restarts cooldown, burst and rate from their configured values. Activating also releases
        // the AI in case it was stopped mid-shot.
        this._isActive = active;
        this._currentCooldown = this.Cooldown;
        this._currentBurst = 0f;
        this._currentRate = this.FireRate;
        if (active)
        {
            base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        }
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // Knocks the hit unit back from the bullet with the same 4, 4 and 0.3 values the missile
        // blast uses.
        base.DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }

    private bool _isActive = true;

    private Sprite _spriteBullet;

    private UnityEngine.Object _particleShoot;

    protected override void preloadVirtual()
    {
        // With no sprite, the bullet relies on the animator assigned in modifyBullet.
        this._spriteBullet = null;
        this._bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
        this._fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
        this._hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
        this._particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        if (!GameManager.Instance.GameStarted)
        {
            GameObject shootParticle = UnityEngine.Object.Instantiate(this._particleShoot) as GameObject;
            // Before the game starts, a muzzle effect is spawned with its AudioSource removed, so
            // this preload makes no sound, and it is destroyed after 0.016 s.
            UnityEngine.Object.Destroy(shootParticle.GetComponent<AudioSource>());
            UnityEngine.Object.Destroy(shootParticle, 0.016f);
        }
    }
}
