/*
 * Tunes a ShootBase weapon for one enemy and hooks into its shot cycle. Awake sets the base's
 * tuning values before calling base.Awake. Firing stays off until Activate(true), because
 * FixedUpdate skips the base loop while inactive. Around each shot, OnBeforeShoot spawns a muzzle
 * particle on the side facing the target and halts the enemy AI, modifyBullet restyles each
 * bullet, and OnAfterShoot resumes the AI. Meanwhile the animator moves through hold, attack and
 * idle. Start swaps the base damage handler for this class's empty one.
 */
using System;
using UnityEngine;

public class XMaleBossShotgun : ShootBase
{
    private void Awake()
    {
        this.FireRate = 1f;
        this.Burst = 2f;
        this.Cooldown = 2.5f;
        this.BulletLife = 0.8f;
        this.BulletSpeed = 9f;
        this.BulletHoming = 0f;
        this.BulletRecoil = 6f;
        this.BulletIntercept = false;
        this.TargetRange = 7f;
        this.TargetArc = 180f;
        this.Damage = 6;
        // Five Multishots entries, symmetric about 0 in steps of 10.
        this.Multishots.Add(-20f);
        this.Multishots.Add(-10f);
        this.Multishots.Add(0f);
        this.Multishots.Add(10f);
        this.Multishots.Add(20f);
        // Only the magnitude of this x matters for placement, because OnBeforeShoot mirrors it to
        // the side the target is on.
        this.ShotOrigin.Add(new Vector3(1f, 0f, 0f));
        base.Awake();
        // Assigned after base.Awake so this value replaces whatever the base sets during Awake.
        this._shotDelay = 0.5f;
    }

    private void Start()
    {
        base.Start();
        // A method group reached through base binds non-virtually to the base implementation. This
        // line removes that subscription, and the next line subscribes the empty override, so
        // damage events cause no reaction from this weapon.
        base.gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
        base.gameObject.GetComponent<Entity>().EntityOnHealthDamage += this.EntityOnHealthDamage;
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        // Stays inert until Activate(true) sets the flag.
        if (!this._isActive)
        {
            return;
        }
        base.FixedUpdate();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        float spriteCenterX = base.gameObject.transform.position.x + this._spriteOffset.x;
        float spriteCenterY = base.gameObject.transform.position.y + this._spriteOffset.y;
        Vector2 spriteOffset = TargetFunctions.getSpriteOffset(this._currentTarget);
        float targetX = this._currentTarget.transform.position.x + spriteOffset.x;
        float targetY = this._currentTarget.transform.position.y + spriteOffset.y;
        // Angle from the shooter's sprite centre to the target's; only the sign of its cosine is
        // used below.
        float angle = (float)Math.Atan2(targetY - spriteCenterY, targetX - spriteCenterX);
        // The variables are reused as the particle's local position. With ShotOrigin (1,0,0), a
        // target on the right gives a positive cosine and x = offset.x + 1; a target on the left
        // gives offset.x - 1.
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
        // Halts the AI for the shot; OnAfterShoot resumes it, so the two hooks must stay paired.
        base.gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        this.PlayShootAnimator("ShotgunHold");
    }

    protected override void modifyBullet(GameObject bullet)
    {
        bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90);
        Bullet bulletComponent = bullet.GetComponent<Bullet>();
        bulletComponent.SpriteAngle = -90f;
        bulletComponent.SprRenderer.sprite = this._spriteBullet;
        bulletComponent.Anim.enabled = true;
        bulletComponent.Anim.runtimeAnimatorController = this._bulletAnimator;
        bulletComponent.ParticleSmoke.Stop();
        bulletComponent.ParticleSmoke.Clear();
        bulletComponent.ParticleTrail.Stop();
        bulletComponent.ParticleTrail.Clear();
        GOMacros.SetScale(bullet.gameObject, 1.2f, 1.2f, 1.2f);
        AudioManager.Instance.PlayOneShot(this._fireAudio, 0.3f);
        bullet.AddComponent<FlashSpriteColor>();
        this.PlayShootAnimator("ShotgunAttack");
    }

    public override void OnAfterShoot()
    {
        base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        this.PlayShootAnimator("ShotgunIdle");
    }

    public void Activate(bool active)
    {
        this._isActive = active;
        // Cooldown, burst count and rate timer are reset on both enabling and disabling, so each
        // activation starts a fresh firing cycle.
        this._currentCooldown = this.Cooldown;
        this._currentBurst = 0f;
        this._currentRate = this.FireRate;
        if (active)
        {
            // The AI is resumed only when turning on.
            base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        }
    }

    /// <summary>
    /// Left empty and subscribed in Start in place of the base handler, so damage to this entity
    /// triggers nothing here.
    /// </summary>
    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        base.DoKnockback(bullet.gameObject, unit, 6f, 5f, 0.3f);
    }

    private bool _isActive = false;

    private Sprite _spriteBullet;

    private UnityEngine.Object _particleShoot;

    protected override void preloadVirtual()
    {
        this._spriteBullet = null;
        this._bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_yellow/Missile_Bullet");
        this._fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle");
        this._hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle_hit");
        this._particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        // Before the game starts, one instance is made and destroyed after 0.016 s. Its
        // AudioSource is removed first, so that instance carries no audio.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject shootParticle = UnityEngine.Object.Instantiate(this._particleShoot) as GameObject;
            UnityEngine.Object.Destroy(shootParticle.GetComponent<AudioSource>());
            UnityEngine.Object.Destroy(shootParticle, 0.016f);
        }
    }
}
