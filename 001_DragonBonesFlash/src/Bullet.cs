/*
 * The bullet counts down TimeOut each physics step and turns towards its target. Trigger hits are
 * sorted by what was struck, and each object can be hit only once, tracked in _targets. HP is the
 * number of hits the bullet survives before it explodes. Walls, the floor and Obstacles go through
 * CCWallCheck. The owning ShootBase gets a callback at each outcome. _isDone ensures only one
 * ending runs.
 */
using UnityEngine;
using System.Collections.Generic;

// DESC: A shot in flight. It moves through its CollisionControl2D, steers towards its target,
// and hands every hit to the ShootBase that fired it
public class Bullet : MonoBehaviour {

	public float SpriteAngle = 0;			// Rotation of the sprite against the flight, in degrees
	public SpriteRenderer SprRenderer;
	public Animator Anim;
	public ParticleSystem ParticleSmoke;
	public ParticleSystem ParticleTrail;
	public AudioClip SfxExplode;
	public int Damage;
	public int HP = 1;
	public GameObject Source;
	public GameObject Target;
	public float Homing;					// Turn towards the target, in radians per second
	public bool Intercept;
	public float TimeOut = 1;
	public Object Explosion;

	private ShootBase _shoot;
	private CollisionControl2D _collision;
	private List<GameObject> _targets = new List<GameObject>();	// What the bullet has hit
	private bool _isDone;

	void Awake() {
		if (SprRenderer == null) { SprRenderer = gameObject.GetComponent<SpriteRenderer>(); }
		if (Anim == null) { Anim = gameObject.GetComponent<Animator>(); }
		_collision = gameObject.GetComponent<CollisionControl2D>();
	}

	void Start() {
		_collision.CCFloorCheck += CCWallCheck;
		_collision.CCCeilingCheck += CCWallCheck;
		_collision.CCLeftWallCheck += CCWallCheck;
		_collision.CCRightWallCheck += CCWallCheck;
	}

	void FixedUpdate() {
		if (_isDone) { return; }
		TimeOut -= Time.fixedDeltaTime;
		if (TimeOut <= 0) {
			_isDone = true;
			// On timeout the shoot hears OnBulletTimeout and no explosion is spawned; the bullet
			// is destroyed right after the callback.
			if (_shoot != null) { _shoot.OnBulletTimeout(this); }
			DetachParticle();
			Destroy(gameObject);
			return;
		}
		steer();
	}

	private void steer() {
		if (Homing <= 0 || Target == null) { return; }
		Vector3 velocity = _collision.GetVelocity();
		float speed = velocity.magnitude;
		// A stationary bullet has no heading to turn from, so it is left alone.
		if (speed == 0) { return; }

		Vector2 offset = TargetFunctions.getSpriteOffset(Target);
		float tx = Target.transform.position.x + offset.x;
		float ty = Target.transform.position.y + offset.y;
		float current = Mathf.Atan2(velocity.y, velocity.x);
		float wanted = Mathf.Atan2(ty - transform.position.y, tx - transform.position.x);
		// The turn is capped per step. For example, Homing 3 with a 0.02 s step allows at most
		// 0.06 rad. DeltaAngle gives the shortest signed difference, so the bullet turns the short
		// way round.
		float turn = Homing * Time.fixedDeltaTime;
		current += Mathf.Clamp(Mathf.DeltaAngle(current * Mathf.Rad2Deg, wanted * Mathf.Rad2Deg) * Mathf.Deg2Rad, -turn, turn);

		// Speed is kept as it was; only the direction changes.
		_collision.setVelocityX(Mathf.Cos(current) * speed);
		_collision.setVelocityY(Mathf.Sin(current) * speed);
		Quaternion rotation = transform.localRotation;
		rotation.eulerAngles = new Vector3(0, 0, current * TargetFunctions.Rad2Deg + 90 + SpriteAngle);
		transform.localRotation = rotation;
	}

	// Takes the side of Source: its layer, and no hits yet
	public void InitSource() {
		gameObject.layer = Source.layer;
		_targets.Clear();
	}

	public void SourceShoot(ShootBase shoot) {
		_shoot = shoot;
	}

	public bool DidTarget(GameObject go) {
		return _targets.Contains(go);
	}

	// Forgets what the bullet has hit, and sets off after target
	public void RefreshTargets(GameObject target) {
		_targets.Clear();
		Target = target;
	}

	// Leaves the smoke and trail behind to fade out
	public void DetachParticle() {
		foreach (ParticleSystem particle in new ParticleSystem[] { ParticleSmoke, ParticleTrail }) {
			// Skips particles that are missing, that are the bullet itself, or that are already
			// detached, so a second call does nothing.
			if (particle == null || particle.gameObject == gameObject || particle.transform.parent == null) { continue; }
			particle.transform.SetParent(null);
			particle.Stop();
			Destroy(particle.gameObject, 2.0f);
		}
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (_isDone || Source == null || other == null) { return; }
		GameObject go = other.gameObject;
		// Ignores the shooter and anything this bullet has already hit.
		if (go == Source || _targets.Contains(go)) { return; }

		// Destructible and doodad hits do not lower HP here. A shoot's OnDestHit can set HP to 0
		// to end the bullet at the final check.
		if (go.GetComponent<DestructibleLife>() != null) {
			_targets.Add(go);
			go.GetComponent<DestructibleLife>().OnHit();
			if (_shoot != null) { _shoot.OnDestHit(this, go); }
		} else if (go.GetComponent<DoodadLife>() != null) {
			_targets.Add(go);
			go.GetComponent<DoodadLife>().OnHit();
			if (_shoot != null) { _shoot.OnDoodHit(this, go); }
		} else if (go.layer == LayerMask.NameToLayer("Obstacles")) {
			CCWallCheck(go);
			return;
		} else if ((TargetFunctions.getTargetMask(Source) & (1 << go.layer)) != 0 && Source.isValidTarget(other, Intercept)) {
			Bullet bullet = go.GetComponent<Bullet>();
			Entity entity = go.GetComponent<Entity>();
			if (bullet != null) {
				_targets.Add(go);
				if (_shoot != null) { _shoot.OnBulletHit(this, go); }
				bullet.HP -= 1;
				HP -= 1;
				if (bullet.HP <= 0) { bullet.explode(); }
			} else if (entity != null && !entity.IsDead()) {
				_targets.Add(go);
				// The shoot callback runs before the damage is applied.
				if (_shoot != null) { _shoot.OnUnitHit(this, go); }
				entity.TakeDamage(Damage, this, Source);
				if (SfxExplode != null) { AudioManager.Instance.PlayOneShot(SfxExplode, 0.5f); }
				HP -= 1;
			} else {
				return;
			}
		} else {
			return;
		}

		// For example, a bullet with HP 2 passes through the first unit and explodes on the
		// second.
		if (HP <= 0) { explode(); }
	}

	// Stopped by a wall or the floor
	private void CCWallCheck(GameObject wall) {
		if (_isDone) { return; }
		// The shoot is told before the explosion; explode then ignores any later calls.
		if (_shoot != null) { _shoot.OnBulletDestroyed(this); }
		explode();
	}

	private void explode() {
		if (_isDone) { return; }
		_isDone = true;
		if (Explosion != null) {
			GameObject blast = Instantiate(Explosion, transform.position, transform.rotation) as GameObject;
			if (blast != null) { Destroy(blast, 3.0f); }
		}
		DetachParticle();
		Destroy(gameObject);
	}
}
