/*
 * Fires homing rockets for the boss while it is active. The base shooting loop runs through
 * FixedUpdate only when _isActive is set, and _isActive starts false until the phase controller
 * switches it on. Before each shot a muzzle effect is spawned on the target's side and the
 * movement AI is halted. Each bullet is restyled as a rocket. When a rocket hits a unit, is
 * destroyed or times out, energyBlast damages and knocks back every entity collider within 1.25
 * units. OnAfterShoot hands control back to the AI and returns the launcher to its idle animation.
 */
using System;
using UnityEngine;

public class XMaleBossMissile : ShootBase
{
    private void Awake()
    {
        // Configuration is set before base.Awake so it is in place when the base initialises.
        this.FireRate = 0.75f;
        this.Burst = 3f;
        this.Cooldown = 4f;
        this.BulletLife = 2f;
        this.BulletSpeed = 6f;
        this.BulletHoming = 0.5f;
        this.BulletHP = 10;
        this.BulletIntercept = true;
        this.TargetRange = 10f;
        this.TargetArc = 120f;
        this.Damage = 5;
        this.ShotOrigin.Add(new Vector3(1f, 0f, 0f));
        this._aoe = 1.25f;
        this._expScale = 2f;
        base.Awake();
        // Assigned after base.Awake, so this value stands even if the base sets its own there.
        this._shotDelay = 0.5f;
    }

    private void Start()
    {
        base.Start();
        // Swaps the base damage handler for this class's empty override, so taking damage has no
        // effect on this weapon.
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
        float spriteCenterX = base.gameObject.transform.position.x + this._spriteOffset.x;
        float spriteCenterY = base.gameObject.transform.position.y + this._spriteOffset.y;
        Vector2 spriteOffset = TargetFunctions.getSpriteOffset(this._currentTarget);
        float targetX = this._currentTarget.transform.position.x + spriteOffset.x;
        float targetY = this._currentTarget.transform.position.y + spriteOffset.y;
        float angle = (float)Math.Atan2(targetY - spriteCenterY, targetX - spriteCenterX);
        // From here the values are local offsets from the boss, because the particle is parented
        // to it. The origin's x is mirrored to the target's side, so a target on the left puts the
        // effect at -1.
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
        // Halts movement for the shot. OnAfterShoot resumes it.
        base.gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        // The hold pose plays only before the first shot of a burst.
        if (this._currentBurst == 0f)
        {
            this.PlayShootAnimator("LaunchHold");
        }
    }

    protected override void modifyBullet(GameObject bullet)
    {
        AudioManager.Instance.PlayOneShot(this._fireAudio, 0.5f);
        // The rocket sprite is rotated by -90. Its collider is stretched to 3 by 0.75 and offset 1
        // along its length.
        bullet.transform.RotateAroundLocal(Vector3.forward, -TargetFunctions.PA90);
        Bullet bulletComponent = bullet.GetComponent<Bullet>();
        bulletComponent.SpriteAngle = -90f;
        bulletComponent.SprRenderer.sprite = this._bulletSprite;
        bulletComponent.Anim.enabled = true;
        bulletComponent.Anim.runtimeAnimatorController = this._bulletAnimator;
        ParticleSystem particleSmoke = bulletComponent.ParticleSmoke;
        ParticleSystem.EmissionModule emission = particleSmoke.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(12f);
        particleSmoke.startLifetime = 1.25f;
        particleSmoke.startSize = 1.55f;
        GOMacros.SetScale(bullet, 0.6f, 0.8f, 0.8f);
        bullet.GetComponent<BoxCollider2D>().offset = new Vector2(1f, 0f);
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(3f, 0.75f);
        bullet.GetComponent<Bullet>().SourceShoot(this);
        base.gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        this.PlayShootAnimator("LaunchAttack");
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // Zeroes the rocket's HP and explodes it where it struck, applying damage through the
        // blast.
        bullet.HP = 0;
        this.energyBlast(bullet);
    }

    public override void OnBulletHit(Bullet bullet, GameObject target)
    {
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {
        this.energyBlast(bullet);
    }

    public override void OnBulletTimeout(Bullet bullet)
    {
        this.energyBlast(bullet);
    }

    private void energyBlast(Bullet bullet)
    {
        // Only colliders on this object's target mask within _aoe (1.25) are considered, and only
        // those carrying an Entity take damage.
        Collider2D[] hits = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), this._aoe, TargetFunctions.getTargetMask(base.gameObject));
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].GetComponent<Entity>() != null)
            {
                hits[i].GetComponent<Entity>().TakeDamage(bullet.Damage, bullet, base.gameObject);
                // The hit effect is attached to the victim at its sprite offset and removed after
                // 3 s.
                GameObject hitParticle = UnityEngine.Object.Instantiate(this._particleHit, base.gameObject.transform.position, base.gameObject.transform.rotation) as GameObject;
                hitParticle.transform.SetParent(hits[i].transform);
                hitParticle.transform.localPosition = TargetFunctions.getSpriteOffset(hits[i].gameObject);
                hitParticle.name = "BulletDestroyParticle";
                UnityEngine.Object.Destroy(hitParticle, 3f);
                base.DoKnockback(bullet.gameObject, hits[i].gameObject, 4f, 4f, 0.3f);
            }
        }
        // The blast effect is scaled by _expScale (2) and plays even when nothing was hit.
        GameObject blastParticle = UnityEngine.Object.Instantiate(this._particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
        blastParticle.name = "EnergyBlastParticle";
        GOMacros.SetScale(blastParticle, this._expScale, this._expScale, this._expScale);
        UnityEngine.Object.Destroy(blastParticle, 3f);
    }

    public override void OnAfterShoot()
    {
        base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        this.PlayShootAnimator("LaunchIdle");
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

    private float _aoe;

    private float _expScale;

    private bool _isActive = false;

    private UnityEngine.Object _particleHit, _particleBlast, _particleShoot;

    protected override void preloadVirtual()
    {
        this._bulletSprite = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_rocket");
        this._fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        this._hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
        this._bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_rocket/boss_rocket");
        this._impactMaterial = AssetManager.Instance.LoadMaterial("Particles/GalakZ/EnemyBulletExp");
        this._particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        // _particleHit and _particleBlast load the same asset path.
        this._particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        this._particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        // Before the game has started, the explosion prefab is instantiated twice and each copy is
        // destroyed after 0.016 s.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject hitParticle = UnityEngine.Object.Instantiate(this._particleHit) as GameObject;
            UnityEngine.Object.Destroy(hitParticle, 0.016f);
            GameObject blastParticle = UnityEngine.Object.Instantiate(this._particleBlast) as GameObject;
            UnityEngine.Object.Destroy(blastParticle, 0.016f);
        }
    }
}
