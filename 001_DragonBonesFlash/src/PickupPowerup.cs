/*
 * Implements a collectible power-up that picks one of four kinds at random on start, shows a
 * matching icon and localized floating label, and then floats in place. FixedUpdate damps the
 * launch velocity for half a second, then marks the pickup Ready, turns gravity off, schedules the
 * hover tween from its resting position and defers to the base class. Update handles the optional
 * seven-second lifetime of temporary drops by flashing and destroying them. When collected during
 * a started game, doPickup plays effects on the collector and every clone, gives each of them
 * health for the HEALTH kind, and attaches one buff component to the collector for the other
 * kinds.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupPowerup : PickUpBase
{
	public bool Ready = false;
	public bool Temporary = false;
	/// <summary>
	/// Fixed-step seconds since spawn; while below 0.5 the pickup is still being slowed and is not
	/// Ready.
	/// </summary>
	private float _delay = 0f;
	/// <summary>
	/// Seconds alive, counted only while Temporary; once past 7 the fade-out begins.
	/// </summary>
	private float _timeOut = 0f;
	/// <summary>
	/// Ensures the flash component and the delayed Destroy are added only once.
	/// </summary>
	private bool _fade = false;
	private CollisionControl2D _cc;

	private bool _didGet = false;

	/// <summary>
	/// Chosen once in Start and read by doPickup to decide which effect to grant.
	/// </summary>
	protected PickUpPowerType _type;
	public enum PickUpPowerType { HEALTH, RAPIDFIRE, INTERCEPTOR, SEEKER };

	// Use this for initialization
	void Start ()
	{
		_radius = 1;
		_cc = this.gameObject.GetComponent<CollisionControl2D>();

		//Floating Icon
		var floatingText = Instantiate(AssetManager.Instance.Load("UI/InGame/FloatingText"), this.gameObject.transform.position + new Vector3(0, 0, 0), new Quaternion()) as GameObject;

		// Random.Range with int arguments excludes the upper bound, so rand is 0 to 3 and exactly
		// one of the four branches below runs.
		int rand = Random.Range(0,4);

		if (rand == 0)
		{
			_type = PickUpPowerType.HEALTH;
			this.gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_regen");
			floatingText.GetComponent<FloatingTextScript>().Initialize(this.gameObject, LocalizableText.getLocalTextAt("game_regen"), -1f);
		}
		else if (rand == 1)
		{
			_type = PickUpPowerType.RAPIDFIRE;
			this.gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_rapid");
			floatingText.GetComponent<FloatingTextScript>().Initialize(this.gameObject, LocalizableText.getLocalTextAt("game_rapid"), -1f);
		}

		else if (rand == 2)
		{
			_type = PickUpPowerType.INTERCEPTOR;
			this.gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_interceptor");
			floatingText.GetComponent<FloatingTextScript>().Initialize(this.gameObject, LocalizableText.getLocalTextAt("game_interceptor"), -1f);
		}

		else if (rand == 3)
		{
			_type = PickUpPowerType.SEEKER;
			this.gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_seeker");
			floatingText.GetComponent<FloatingTextScript>().Initialize(this.gameObject, LocalizableText.getLocalTextAt("game_seeker"), -1f);
		}

		// Tutorial pickups are kept from timing out by clearing any Temporary value set before
		// Start.
		if (GameManager.Instance.IsTutorial())
		{
			Temporary = false;
		}
	}

	void Update()
	{

		if (Temporary)
		{
			_timeOut += Time.deltaTime;
			// Once the fade is flagged, later frames skip this block; the object flashes for one
			// more second and is destroyed, so it disappears at about 8 seconds.
			if (_timeOut > 7 && !_fade)
			{
				_fade = true;
				this.gameObject.AddComponent<FlashSprite>().SetDuration(1);
				Destroy(this.gameObject, 1);
			}
		}
	}
	
	void FixedUpdate ()
	{
		if (_delay < 0.5f)
		{
			_delay += Time.fixedDeltaTime;
			// Multiplying by 0.92 each fixed step bleeds off the spawn speed; with a 0.02s step
			// that is 25 steps, leaving about 0.92^25 ≈ 0.12 of the original.
			_cc.setVelocityX(_cc.GetVelocity().x * 0.92f);
			_cc.setVelocityY(_cc.GetVelocity().y * 0.92f);
		}
		else
		{
			// After the half second the pickup can be collected and floats: gravity is off and
			// stronger 0.9 damping brings the remaining motion to rest.
			Ready = true;
			_cc.setUseGravity(false);

			_cc.setVelocityX(_cc.GetVelocity().x * 0.9f);
			_cc.setVelocityY(_cc.GetVelocity().y * 0.9f);

			// Needed, as this obj will start soon
			if (_startPos == Vector3.zero)
			{
				// _startPos also acts as a once-only flag: setting it on the first settled step
				// stops later steps from scheduling another hover.
				_startPos = this.gameObject.transform.position;
				// Waits 0.33s so damping can finish, then re-reads the position as the hover
				// centre; the null check skips this if the pickup was destroyed meanwhile.
				LeanTween.delayedCall(this.gameObject, 0.33f, delegate()
				{
					if (this.gameObject != null)
					{
						_startPos = this.gameObject.transform.position;
						addHover();
					}
				});
			}

			base.FixedUpdate();
		}
	}
	
	private Vector3 _startPos = Vector3.zero;	
	private void addHover()
	{

		// Both delegates are declared before assignment so that each closure can capture the
		// other.
		System.Action up = null;
		System.Action down = null;
		up = delegate()
		{

			// Each 1.5s leg moves to 0.33 units above _startPos or back to it, with a fresh
			// sideways offset of up to 0.15 either way, and its completion starts the other leg,
			// so the hover loops endlessly.
			LeanTween.move(this.gameObject, _startPos + new Vector3(Random.Range(-0.15f, 0.15f), 0.33f), 1.5f).setOnComplete(down);
		};
		down = delegate()
		{
			LeanTween.move(this.gameObject, _startPos + new Vector3(Random.Range(-0.15f,0.15f), 0), 1.5f).setOnComplete(up);
		};

		up();


	}
	
	protected override void doPickup(GameObject go)
	{
		// Before the game starts, touching the pickup does nothing and it stays in place.
		if (!GameManager.Instance.GameStarted) return;
		// Unity's Destroy takes effect at the end of the frame, so the rest of this method still
		// runs.
		Destroy(this.gameObject);
		
		_owner = go;

		// Buff both the player and all clones
		List<GameObject> targets = new List<GameObject>();
		targets.Add(_owner);
		AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 1);

		// Clones are gathered only when the collector has a CharControl; otherwise only the
		// collector gets the effects.
		var control = _owner.GetComponent<CharControl>();
		if (control != null)
		{
			foreach(var clone in control.CloneList)
			{
				targets.Add(clone);
			}
		}

		foreach (var target in targets)
		{
			var explosion = Instantiate(AssetManager.Instance.Load("YellowExplosion"), target.transform.position + (Vector3)TargetFunctions.getSpriteOffset(target), target.transform.rotation) as GameObject;
			ParticleSystem particle = explosion.GetComponent<ParticleSystem>();
			particle.GetComponent<Renderer>().sortingLayerName = "Animations";
			BuffBase buff = new BuffBase();
			// Only HEALTH has a per-target effect: a BuffBase built with AddHealth(100, 0, null)
			// and applied by each target to itself; other kinds keep the particle's own colour.
			switch (_type)
			{
				case PickUpPowerType.HEALTH:
					particle.startColor = Color.red;
					buff.AddHealth(100, 0, null);
					buff.Apply(target, target, 0.5f);
					buff.DisplayIcon = (Sprite)AssetManager.Instance.Load("Sprites/Powerups/asset_regen");
					buff.DisplayText = "100";
					break;

				default:break;
			}

			particle.Play();
			explosion.AddComponent<ParticleAutoDestroy>();
		}

		// Weapon buffs go on the collector only, not on its clones; HEALTH matches no case here.
		switch (_type) {
			case PickUpPowerType.RAPIDFIRE: _owner.AddComponent<RapidFireBuff>(); break;
			case PickUpPowerType.INTERCEPTOR: _owner.AddComponent<InterceptorBuff>(); break;
			case PickUpPowerType.SEEKER: _owner.AddComponent<SeekerBuff>(); break;
		}

		AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_MODS, 1);
		FeedbackService.Manager.NotifSuccess();
	}
}
