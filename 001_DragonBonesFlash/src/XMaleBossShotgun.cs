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
        this.Multishots.Add(-20f);
        this.Multishots.Add(-10f);
        this.Multishots.Add(0f);
        this.Multishots.Add(10f);
        this.Multishots.Add(20f);
        this.ShotOrigin.Add(new Vector3(1f, 0f, 0f));
        base.Awake();
        this._shotDelay = 0.5f;
    }

    private void Start()
    {
        base.Start();
        base.gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
        base.gameObject.GetComponent<Entity>().EntityOnHealthDamage += this.EntityOnHealthDamage;
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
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
        float num = this._currentTarget.transform.position.x + spriteOffset.x;
        float num2 = this._currentTarget.transform.position.y + spriteOffset.y;
        float num3 = (float)Math.Atan2((double)(num2 - spriteCenterY), (double)(num - spriteCenterX));
        spriteCenterX = this._spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(num3));
        spriteCenterY = this._spriteOffset.y + origin.y;
        GameObject gameObject = UnityEngine.Object.Instantiate(this._particleShoot) as GameObject;
        gameObject.transform.SetParent(base.gameObject.transform);
        gameObject.transform.localPosition = new Vector3(spriteCenterX, spriteCenterY);
        gameObject.name = "EnemyShootParticle";
        ParticleSystem component = gameObject.GetComponent<ParticleSystem>();
        component.Play();
        component.GetComponent<Renderer>().sortingLayerName = "Animations";
        gameObject.AddComponent<ParticleAutoDestroy>();
        base.gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        this.PlayShootAnimator("ShotgunHold");
    }

    protected override void modifyBullet(GameObject bullet)
    {
        bullet.transform.RotateAroundLocal(Vector3.forward, -1.57079637f);
        Bullet component = bullet.GetComponent<Bullet>();
        component.SpriteAngle = -90f;
        component.SprRenderer.sprite = this._spriteBullet;
        component.Anim.enabled = true;
        component.Anim.runtimeAnimatorController = this._bulletAnimator;
        component.ParticleSmoke.Stop();
        component.ParticleSmoke.Clear();
        component.ParticleTrail.Stop();
        component.ParticleTrail.Clear();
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

    public void Activate(bool b)
    {
        this._isActive = b;
        this._currentCooldown = this.Cooldown;
        this._currentBurst = 0f;
        this._currentRate = this.FireRate;
        if (b)
        {
            base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        }
    }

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
        if (!GameManager.Instance.GameStarted)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(this._particleShoot) as GameObject;
            UnityEngine.Object.Destroy(gameObject.GetComponent<AudioSource>());
            UnityEngine.Object.Destroy(gameObject, 0.016f);
        }
    }
}
