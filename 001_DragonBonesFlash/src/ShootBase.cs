using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// DESC: Base class of every weapon: finds a target, fires bursts of multishots after a cooldown,
// spawns the bullets and receives their hits through the virtual hooks
public class ShootBase : MonoBehaviour, IPreloadable {

	public float FireRate = 0.5f;			// Time between the shots of a burst
	public float Burst = 1;					// Shots in each burst
	public float Cooldown = 1;				// Time between bursts
	public float BulletLife = 1;			// Time to live
	public float BulletSpeed = 10;
	public float BulletHoming = 0;			// Turn towards the target, in radians per second
	public float BulletRecoil = 0;			// Random spread of each shot, in degrees
	public float TargetRange = 5;
	public float TargetArc = 180;			// Degrees around the facing side
	public int BulletHP = 1;				// Hits a bullet takes before it is spent
	public int Damage = 1;
	public bool BulletIntercept = false;	// Enemy bullets are targets too

	public List<Vector3> ShotOrigin = new List<Vector3>();	// Muzzle of each multishot, facing right
	public List<float> Multishots = new List<float>();		// Angle of each multishot from the aim, in degrees
	public List<float> Multidelays = new List<float>();		// Delay before each multishot

	protected AudioClip _fireAudio;
	protected AudioClip _hitAudio;
	protected RuntimeAnimatorController _bulletAnimator;
	protected Material _impactMaterial;
	protected Object _enemyImpact;
	protected Object _bulletPrefab;
	protected Object _explodeParticle;
	protected Sprite _bulletSprite;

	protected float _shotDelay;				// Delay between OnBeforeShoot and the multishots
	protected float _shotClampAngle;		// Aim snaps to steps of this many degrees
	protected float _shotClampArc;			// Aim stays within this arc around the facing side
	protected float _currentCooldown;
	protected float _currentBurst;
	protected float _currentRate;
	protected Vector2 _spriteOffset;
	protected GameObject _currentTarget;

	private Entity _entity;
	private bool _isShooting;
	private bool _isManual;
	private GameObject _dummyTarget;
	private Coroutine _updateRoutine;

	public void PreloadAssets() {
		_bulletPrefab = AssetManager.Instance.Load("Bullet");
		_explodeParticle = AssetManager.Instance.Load("Particles/GalakZ/GalakZ");
		_enemyImpact = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
		preloadVirtual();
	}

	// Loads the assets of each weapon
	protected virtual void preloadVirtual() { }

	protected void Awake() {
		if (Multishots.Count == 0) { Multishots.Add(0); }
		_shotDelay = 0.016f;
		_shotClampAngle = 0;
		_shotClampArc = 0;
	}

	protected void Start() {
		PreloadAssets();
		_entity = gameObject.GetComponent<Entity>();
		if (_entity != null) { _entity.EntityOnHealthDamage += EntityOnHealthDamage; }
		Reinitialize();
	}

	protected void FixedUpdate() {
		if (_isManual) { return; }
		tick(Time.fixedDeltaTime);
		if (_currentTarget != null && readyToFire()) { fire(); }
	}

	// Resets the counters and the target, and restarts the target search
	public void Reinitialize() {
		_currentCooldown = Cooldown;
		_currentRate = FireRate;
		_currentBurst = 0;
		_currentTarget = null;
		_isShooting = false;
		_spriteOffset = TargetFunctions.getSpriteOffset(gameObject);
		if (!_isManual) {
			if (_updateRoutine != null) { StopCoroutine(_updateRoutine); }
			_updateRoutine = StartCoroutine(shootUpdateRoutine());
		}
	}

	private IEnumerator shootUpdateRoutine() {
		while (true) {
			if (enabled && !_isShooting && !keepTarget(_currentTarget)) {
				_currentTarget = findTarget();
			}
			yield return new WaitForSeconds(0.16f);
		}
	}

	private bool keepTarget(GameObject target) {
		if (target == null || !target.activeInHierarchy) { return false; }
		Entity entity = target.GetComponent<Entity>();
		if (entity != null && entity.IsDead()) { return false; }
		return GOMacros.getDistanceTo(gameObject, target) <= TargetRange;
	}

	// Nearest valid target in range and arc with a clear line of sight
	private GameObject findTarget() {
		float x = gameObject.transform.position.x + _spriteOffset.x;
		float y = gameObject.transform.position.y + _spriteOffset.y;
		Collider2D[] targets = Physics2D.OverlapCircleAll(new Vector2(x, y), TargetRange, TargetFunctions.getTargetMask(gameObject));

		GameObject nearest = null;
		float nearestDistance = TargetRange;
		foreach (Collider2D target in targets) {
			if (!TargetFunctions.isValidTarget(gameObject, target, BulletIntercept)) { continue; }
			Entity entity = target.gameObject.GetComponent<Entity>();
			if (entity != null && entity.IsDead()) { continue; }

			Vector2 offset = TargetFunctions.getSpriteOffset(target.gameObject);
			float tx = target.gameObject.transform.position.x + offset.x;
			float ty = target.gameObject.transform.position.y + offset.y;
			float degree = Mathf.Atan2(ty - y, tx - x) * Mathf.Rad2Deg;
			float distance = Mathf.Sqrt(Mathf.Pow(ty - y, 2) + Mathf.Pow(tx - x, 2));

			if (distance <= nearestDistance
			    && TargetFunctions.isValidAngle(gameObject, degree, TargetArc)
			    && TargetFunctions.checkLineOfSight(gameObject, target, new Vector2(x, y), degree, distance)) {
				nearest = target.gameObject;
				nearestDistance = distance;
			}
		}
		return nearest;
	}

	private void tick(float delta) {
		_currentCooldown = Mathf.Min(Cooldown, _currentCooldown + delta);
		_currentRate = Mathf.Min(FireRate, _currentRate + delta);
	}

	private bool readyToFire() {
		// the dead hold their fire
		return !_isShooting && _currentCooldown >= Cooldown && _currentRate >= FireRate
			&& (_entity == null || !_entity.IsDead());
	}

	private void fire() {
		_currentRate = 0;
		StartCoroutine(shootRoutine());
		_currentBurst += 1;
		if (_currentBurst >= Burst) {
			_currentBurst = 0;
			_currentCooldown = 0;
		}
	}

	private IEnumerator shootRoutine() {
		_isShooting = true;
		OnBeforeShoot(shotOrigin(0));
		if (_shotDelay > 0) { yield return new WaitForSeconds(_shotDelay); }

		for (int i = 0; i < Multishots.Count; i++) {
			if (i < Multidelays.Count && Multidelays[i] > 0) { yield return new WaitForSeconds(Multidelays[i]); }
			if (_currentTarget == null) { break; }
			Vector3 origin = shotOrigin(i);
			OnBeforeMulti(origin);
			spawnBullet(origin, Multishots[i]);
		}

		_isShooting = false;
		OnAfterShoot();
	}

	private Vector3 shotOrigin(int i) {
		if (ShotOrigin.Count == 0) { return Vector3.zero; }
		return ShotOrigin[Mathf.Min(i, ShotOrigin.Count - 1)];
	}

	private void spawnBullet(Vector3 origin, float multishot) {
		float x = gameObject.transform.position.x + _spriteOffset.x;
		float y = gameObject.transform.position.y + _spriteOffset.y;
		Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
		float tx = _currentTarget.transform.position.x + offset.x;
		float ty = _currentTarget.transform.position.y + offset.y;

		float degree = Mathf.Atan2(ty - y, tx - x) * Mathf.Rad2Deg;
		float side = Mathf.Sign(Mathf.Cos(degree * Mathf.Deg2Rad));
		if (_shotClampArc > 0) {
			float facing = side > 0 ? 0 : 180;
			degree = facing + Mathf.Clamp(Mathf.DeltaAngle(facing, degree), -_shotClampArc * 0.5f, _shotClampArc * 0.5f);
		}
		if (_shotClampAngle > 0) {
			degree = Mathf.Round(degree / _shotClampAngle) * _shotClampAngle;
		}
		degree += multishot * side + Random.Range(-BulletRecoil, BulletRecoil) * 0.5f;
		float angle = degree * Mathf.Deg2Rad;

		GameObject bullet = (GameObject)Instantiate(
			_bulletPrefab,
			new Vector3(x + origin.x * side, y + origin.y, 0),
			transform.rotation);
		bullet.transform.SetParent(GameObject.Find("GameStage").transform);
		bullet.transform.RotateAroundLocal(Vector3.forward, angle + TargetFunctions.PA90);

		CollisionControl2D col = bullet.GetComponent<CollisionControl2D>();
		col.setUseGravity(false);
		col.AddVelocity(new Vector3(Mathf.Cos(angle) * TotalBulletSpeed(), Mathf.Sin(angle) * TotalBulletSpeed()));

		Bullet b = bullet.GetComponent<Bullet>();
		b.Source = gameObject;
		b.InitSource();
		b.SourceShoot(this);
		b.TimeOut = BulletLife;
		b.Damage = TotalDamage();
		b.Target = _currentTarget == _dummyTarget ? null : _currentTarget;
		b.Homing = BulletHoming;
		b.Intercept = BulletIntercept;
		b.HP = BulletHP;
		b.Explosion = _explodeParticle;
		b.SfxExplode = _hitAudio;

		modifyBullet(bullet);
	}

	public float TotalBulletSpeed() {
		return BulletSpeed;
	}

	public int TotalDamage() {
		return Damage;
	}

	public GameObject GetCurrentTarget() {
		return _currentTarget;
	}

	public void PlayShootAnimator(string name) {
		AnimatorBase animator = gameObject.GetComponentInChildren<AnimatorBase>();
		if (animator != null) { animator.Play(name); }
	}

	// Pushes unit away from source; the unit's own control takes over after duration
	public void DoKnockback(GameObject source, GameObject unit, float forceX, float forceY, float duration) {
		CollisionControl2D col = unit.GetComponent<CollisionControl2D>();
		if (col == null) { return; }

		float side = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(source, unit) * Mathf.Deg2Rad));
		col.setVelocityX(side * forceX);
		col.setVelocityY(forceY);

		if (unit.GetComponent<CharControl>() != null) {
			unit.GetComponent<CharControl>().AddKnockback(duration);
			return;
		}
		EnemyAIBase ai = unit.GetComponent<EnemyAIBase>();
		LeanTween.delayedCall(duration, () => {
			if (unit == null) { return; }
			if (ai != null) {
				ai.AfterKnockback();
			} else {
				col.setVelocityX(0);
				col.setVelocityY(0);
			}
		});
	}

	#region Manual fire
	// ShootManualModifier fires instead of the target search and FixedUpdate
	public void StopShootUpdateRoutine() {
		_isManual = true;
		if (_updateRoutine != null) {
			StopCoroutine(_updateRoutine);
			_updateRoutine = null;
		}
	}

	public void ManualReleaseTarget() {
		if (!_isShooting) { _currentTarget = null; }
	}

	public void ManualCooldown(float delta) {
		tick(delta);
	}

	public void ManualCheckRange() {
		if (!_isShooting) { _currentTarget = findTarget(); }
	}

	// Fires at the current target, or at the dummy when there is none
	public void ManualNoTargetFire(GameObject dummy) {
		tick(Time.deltaTime);
		_dummyTarget = dummy;
		if (_currentTarget == null) { _currentTarget = dummy; }
		if (readyToFire()) { fire(); }
	}
	#endregion

	#region Hooks
	protected virtual void modifyBullet(GameObject bullet) { }

	public virtual void OnBeforeShoot(Vector3 origin) { }

	public virtual void OnBeforeMulti(Vector3 origin) { }

	public virtual void OnAfterShoot() { }

	// Called before the unit takes the bullet's damage
	public virtual void OnUnitHit(Bullet bullet, GameObject unit) { }

	public virtual void OnBulletHit(Bullet bullet, GameObject target) { }

	public virtual void OnDestHit(Bullet bullet, GameObject dest) {
		bullet.HP -= 1;
	}

	public virtual void OnDoodHit(Bullet bullet, GameObject dood) {
		bullet.HP -= 1;
	}

	// Called when the bullet is stopped by an obstacle
	public virtual void OnBulletDestroyed(Bullet bullet) { }

	public virtual void OnBulletTimeout(Bullet bullet) { }

	public virtual void ModifyImpact(ParticleSystem particle) { }

	// The weapon turns on whoever hit its owner
	public virtual void EntityOnHealthDamage(Bullet bullet) {
		if (!_isShooting && !_isManual && bullet != null && bullet.Source != null) {
			_currentTarget = bullet.Source;
		}
	}
	#endregion
}
