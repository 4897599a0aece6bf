/*
 * Keeps the health and shield of a player or enemy, shows them on a child lifebar, and handles
 * damage, regeneration, timed despawn and death. Start preloads the assets, builds the lifebar and
 * calls ResetEntity, which fills current health and shield to their maximums. Update destroys the
 * object once _willDestroy is set, runs the despawn countdown, kills the entity when it leaves
 * every "Rooms"/"Default" collider, and adds buff and per-second regeneration. TakeDamage takes
 * damage from shield first and then from health, raises the damage events, and calls kill once
 * health reaches zero. kill drops loot for enemies and then schedules one of three endings:
 * continue for the last player, disable for bosses, destroy for the rest. Health and shield values
 * are stored only in masked form and are read back through DataMaskManager.
 */
using UnityEngine;


[RequireComponent (typeof (CollisionControl2D))]
public class Entity : MonoBehaviour, IPreloadable {

	private CollisionControl2D _collisionControl;
	private LifebarScript _lifeBarScript;
	private CharControl _charControl;
	private BuffList _buffList;
	private float _healCarry, _shieldCarry;

	/// <summary>
	/// Maximum health; ResetEntity masks it into both the maximum and the current value, and
	/// AddMaxHealth keeps it in step.
	/// </summary>
	public int health;
	public int shield;
	/// <summary>
	/// Shield restored per one-second regeneration tick; health_regen is used only when the shield
	/// is already full.
	/// </summary>
	public int shield_regen;
	public int health_regen;
	/// <summary>
	/// Seconds before an automatic despawn; -1 or lower turns the countdown off, while any higher
	/// value, 0 included, despawns once it runs out.
	/// </summary>
	public float timeOut;
	/// <summary>
	/// A preloader entity ignores all damage and never runs kill.
	/// </summary>
	public bool IsPreloader=false;

	private bool _isDead;
	private bool _willDestroy;
	private GameObject _clone;
	private int _maxHealthMasked;
	private int _maxShieldMasked;
	private int _curHealthMasked;
	private int _curShieldMasked;

	private float _curTime;
	private float _regenTime;
	private GameObject _lifebar;
	private CameraTarget _camTarget;
	private AudioClip _alienDieClip;

	private Object _coin;
	private Object _powerup;
	private Object _disintegrateAnim;
	private Object _bar;

	private AnimatorBase _animatorRig;

	/// <summary>
	/// Shared by every entity, so the powerup chance builds across all enemy kills and not per
	/// enemy.
	/// </summary>
	private static float PRD_C = 0.0557f;
	private static int PRD_N = 1; //(unmasked)
	private static int PRD_MAXN = 17;
	/// <summary>
	/// The chance grows with each miss as PRD_C * PRD_N: 5.57% on the first try, 11.14% on the
	/// second, up to 94.69% at N=17. After that, N returns to 1 whether or not it hit.
	/// </summary>
	bool pseudoRandomPowerup(){
		float PRD_Prob = PRD_C * PRD_N;
		bool pickup = (UnityEngine.Random.Range(0.0f,1.0f) <= PRD_Prob);
		if(PRD_N==PRD_MAXN || pickup){
			PRD_N=1;
		} else {
			PRD_N++;
		}
		return pickup;
	}

	public void PreloadAssets(){

		_bar = AssetManager.Instance.Load("Sprites/Lifebar/Lifebar");
		_disintegrateAnim = AssetManager.Instance.Load("Particles/disintegrate/Disintegrate");
		_alienDieClip = AssetManager.Instance.Load("Audio/alien_die") as AudioClip;
		_powerup = AssetManager.Instance.Load("PowerUp");
		_coin = AssetManager.Instance.Load ("LevelDesign/GameStage/Objects/Coins");

		// Before the game starts, each prefab is created once and destroyed after 0.016 s.
		if(!GameManager.Instance.GameStarted){
			Destroy((GameObject)GameObject.Instantiate(_bar),0.016f);
			Destroy((GameObject)GameObject.Instantiate(_disintegrateAnim),0.016f);
			Destroy((GameObject)GameObject.Instantiate(_powerup),0.016f);
			Destroy((GameObject)GameObject.Instantiate(_coin),0.016f);
			Destroy((GameObject)GameObject.Instantiate(AssetManager.Instance.Load ("Particles/CoinGet")),0.016f);
		}

	}


	void Awake(){
		_willDestroy = false;
		_isDead = false;
	}

	// Use this for initialization
	void Start () {
		PreloadAssets();
		_lifebar  =  (GameObject)GameObject.Instantiate(_bar);
		_lifebar.transform.SetParent(this.gameObject.transform);
		_lifebar.name="EntityLife";
		_lifeBarScript=_lifebar.GetComponent<LifebarScript>();
		_lifeBarScript.Init();

		// The "Dim" backing is enlarged and set to black with alpha 64.
		GOMacros.SetScale(_lifebar.transform.Find("Dim").gameObject,1.5f,1.3f,1);
		GOMacros.SetColor(_lifebar.transform.Find("Dim").gameObject,0,0,0,64);

		// Players carry their bar 0.4 below the pivot and other entities carry it 1.25 below.
		if(this.gameObject.tag=="Player"){
			_lifebar.transform.localPosition = new Vector3(0,-0.4f,0); //position off of sprite
		} else {
			_lifebar.transform.localPosition = new Vector3(0,-1.25f,0); //position off of sprite
		}
			

		_collisionControl=GetComponent<CollisionControl2D>();
		_charControl=GetComponent<CharControl>();
		_buffList=GetComponent<BuffList>();
		// ResetEntity must run after the components are fetched and before any damage or
		// regeneration reads the masked values.
		ResetEntity();

		_animatorRig=GetComponent<AnimatorBase>();
		

	}

	public void ResetEntity(){

		// Restarts the despawn countdown from timeOut.
		_curTime = timeOut;

		_maxHealthMasked = DataMaskManager.Mask(health);
		_maxShieldMasked=DataMaskManager.Mask(shield);
		_curHealthMasked=_maxHealthMasked;
		_curShieldMasked=_maxShieldMasked;
		// Setting this to 1 makes the first Update after a reset run a regeneration tick at once.
		_regenTime = 1.0f;
		ResetCameraReference();
	}

	public void ResetCameraReference(){

		GameObject cam=GameObject.FindWithTag("MainCamera");
		_camTarget=cam.GetComponent<CameraTarget>();
	}

	/// <summary>
	/// Drops all subscribers so handlers are not invoked for a destroyed entity.
	/// </summary>
	void OnDestroy(){
		EntityOnHealthDamage = null;
		EntityOnShieldDamage = null;
		EntityOnDeath = null;
	}

	// Update is called once per frame
	void Update () {

		// Deferred destruction: despawn, the death callback and checkContinue only set the flag,
		// and the next Update destroys the object.
		if (_willDestroy) {
			Destroy (this.gameObject);
		
		}

		if (_curTime > -1) {
			_curTime-=Time.deltaTime;
			// -1 is the sentinel that stops this block from running again after despawn has been
			// triggered.
			if(_curTime <=0 && !_isDead){
				_curTime=-1;
				despawn();
			}
		
		}

		if(!_isDead){ //check if player is out of bounds
						// The bitmask holds the layers the entity must overlap to count as inside
						// the level.
						int mask = 1 << LayerMask.NameToLayer("Rooms"); // has to match the value from the LayerMask
						mask |= 1 << LayerMask.NameToLayer("Default");
						
						bool isOut = Physics2D.OverlapPoint(gameObject.transform.position,mask)==null;
						if(isOut){
								
									// With no room collider under its position, the entity takes
									// 10000 damage, which in practice kills it; it is named as its
									// own killer.
									TakeDamage(10000, null, gameObject);
							
						
						}
				}


		powerUpRegen ();
		_regenTime+=Time.deltaTime;


				// Once per second: shield_regen is added while the shield is below maximum,
				// otherwise health_regen is added, and each result is capped at its maximum.
				if (_regenTime >= 1.0f) {


						_regenTime = 0.0f;


						if (GetShield () < GetMaxShield ()) {
								SetShield (Mathf.Min (GetMaxShield (), GetShield () + shield_regen));
						} else {
								SetHealth (Mathf.Min (GetMaxHealth (), GetHealth () + health_regen));
						}
			
			if(_lifeBarScript!=null){
				_lifeBarScript.RefreshDisplayText(GetHealth(),GetShield());
			}
				}


		// The bar appears once health or shield drops below full. With a maximum shield of 0,
		// GetPercShield gives 0, but shield equals maximum, so the bar is not shown for that
		// alone.
		if((GetPercHealth()<1.0f ||(GetPercShield()<1.0f && !(GetShield()==GetMaxShield()))) && _lifeBarScript !=null && !GOMacros.IsVisible(_lifeBarScript.gameObject)){
			_lifeBarScript.SetVisible(true);
		}
		
		// Player lifebars are always forced visible.
		if(this.gameObject.tag=="Player"
			&& _lifeBarScript!=null && !GOMacros.IsVisible(_lifeBarScript.gameObject)){
			_lifeBarScript.SetVisible(true);
		}

	}

	#region Health

		/// <summary>
		/// Reads the masked value, adds i and stores it masked again, with no clamping; a negative
		/// i lowers health.
		/// </summary>
		public void AddHealth(int i){
				_curHealthMasked=DataMaskManager.Mask((DataMaskManager.Unmask(_curHealthMasked) + i));
		}

		public void SetHealth(int i){
				_curHealthMasked=DataMaskManager.Mask(i);
		}

		public int GetHealth(){
				return DataMaskManager.Unmask(_curHealthMasked);
		}

	
		
		/// <summary>
		/// Raises both the public health field and the masked maximum, so a later ResetEntity keeps
		/// the increase; current health is unchanged.
		/// </summary>
		public void AddMaxHealth(int i){
			health+=i;
				_maxHealthMasked=DataMaskManager.Mask((DataMaskManager.Unmask(_maxHealthMasked) + i));

		}


		public int GetMaxHealth(){
				return DataMaskManager.Unmask(_maxHealthMasked);
		}

		/// <summary>
		/// Negative health reads as 0. The maximum is not checked for zero here, unlike
		/// GetPercShield.
		/// </summary>
		public float GetPercHealth(){
				return Mathf.Max (0.0f, (GetHealth () / (float)GetMaxHealth ()));
		}
	#endregion

	#region Shield

		public void AddShield(int i){
		
				_curShieldMasked=DataMaskManager.Mask((DataMaskManager.Unmask(_curShieldMasked) + i));
		}

		public void SetShield(int i){
				_curShieldMasked=DataMaskManager.Mask(i);
		}
		
		public int GetShield(){
			return DataMaskManager.Unmask(_curShieldMasked);
		}
		
		
		
		public void AddMaxShield(int i){
				shield+=i;
			_maxShieldMasked=DataMaskManager.Mask((DataMaskManager.Unmask(_maxShieldMasked) + i));

				}
		
		public int GetMaxShield(){
				return DataMaskManager.Unmask(_maxShieldMasked);
		}
		
		public float GetPercShield(){
			// With no shield capacity the ratio is reported as 0 instead of dividing by zero.
			if(GetMaxShield()==0){ return 0.0f; }
			return Mathf.Max (0.0f, (GetShield()/ (float)GetMaxShield()));
		}

	#endregion

	public delegate void EntityDamageEvent(Bullet bullet);

	public event EntityDamageEvent EntityOnHealthDamage = null;
	public event EntityDamageEvent EntityOnShieldDamage = null;

	public event EntityDamageEvent EntityOnDeath = null;

	#region Entity Neutral Functions
		/// <summary>
		/// bullet may be null, for example for the out-of-bounds kill. source is later passed to
		/// killedByObject.
		/// </summary>
		public void TakeDamage(int damage, Bullet bullet, GameObject source){
		    if(IsPreloader){ return; }
				// Every IDamageModifier in this object or its children rewrites the damage in
				// turn, each receiving the previous result.
				IDamageModifier[]  modifiers = gameObject.GetComponentsInChildren<IDamageModifier>();
				foreach(IDamageModifier m in modifiers){
						damage = m.ModifyDamage(damage, bullet);
				}

				// Shield absorbs first and any excess goes to health. For example, shield 5 and
				// damage 12 leave shield at -7, then health loses 7 and shield is set to 0.
				AddShield(-damage);
				if(GetShield()<0){
						AddHealth(GetShield());
						SetShield(0);
					if(this.EntityOnHealthDamage!=null) EntityOnHealthDamage(bullet);

					// The 0.16 s blink is added only when health is hit, and only if no
					// FlashSprite is already running.
					if(gameObject.GetComponent<FlashSprite>()==null){
						gameObject.AddComponent<FlashSprite>().SetDuration(0.16f); //hit indicator.

					}


				} else {
					if(this.EntityOnShieldDamage!=null) EntityOnShieldDamage(bullet);


				}



				// Players get a stronger shake and a red camera flash. Others get a lighter shake
				// plus a rig HitFlash, or a FillSpriteColor tint when they have no AnimatorBase.
				if(this.gameObject.tag=="Player"){
				
					_camTarget.ShakeCamera(0.3f,0.3f,0.3f);
					_camTarget.FlashRed();
					if(_animatorRig!=null){
						_animatorRig.HitFlash(new Color(1.0f,0.0f,0,1.0f),3.0f); //saturate player color
					}
				} else {


					_camTarget.ShakeCamera(0.12f,0.12f,0.3f);
					if(_animatorRig!=null){
						_animatorRig.HitFlash(new Color(1.0f,0.33f,0,0.95f),0.66f ); //saturate color
					} else {
						// Any running tint is removed first so the new FillSpriteColor starts
						// fresh.
						if(gameObject.GetComponent<FillSpriteColor>()!=null){
							Destroy(gameObject.GetComponent<FillSpriteColor>());
						}
						gameObject.AddComponent<FillSpriteColor>().Init(new Color(1.0f,0.33f,0,0.95f),0.66f ); //saturate color
					}
				}

				// _isDead keeps a second lethal hit from running kill again.
				if(GetHealth() <=0 && !_isDead){

						killedByObject(source);
						kill();
				}

			if(_lifeBarScript!=null){
				_lifeBarScript.RefreshDisplayText(GetHealth(),GetShield());
			}

		}

	#endregion

	#region Entity Player Functions
		/// <summary>
		/// Converts per-second buff totals into whole points each frame and keeps the fraction for
		/// later. At 3 per second and 60 fps, each frame adds 0.05 to the carry, so one point lands
		/// about every 20 frames.
		/// </summary>
		private void powerUpRegen(){
				if(_buffList!=null){
					//regen health
					float heal = _buffList.TotalHealth();
					float shld = _buffList.TotalShield();
					heal = heal * Time.deltaTime + _healCarry;
					shld = shld * Time.deltaTime + _shieldCarry;
					_healCarry = heal - (int)heal;
					_shieldCarry = shld - (int)shld;

					// The gain is capped at the maximum, and health or shield already above the
					// maximum is lowered to it.
					SetHealth((int)Mathf.Min(GetHealth() + heal, GetMaxHealth()));
					SetShield((int)Mathf.Min(GetShield() + shld, GetMaxShield()));
			
				}

		}
	#endregion

	#region Mechanics

		/// <summary>
		/// Logs only for entities with a CharControl, and only the part of the killer's name before
		/// the first "(", so "Bullet(Clone)" is logged as "Bullet".
		/// </summary>
		private void killedByObject(GameObject killer){
			if(_charControl!=null){

				string[] nameParts = killer.name.Split(new string[]{"("},System.StringSplitOptions.None);
				AnalyticsService.Manager.LogAlienDeath(this.gameObject.name,nameParts[0],(int)GameManager.Instance.Mode,GameManager.Instance.GetGameModeLevel());
			}
		}

		/// <summary>
		/// Enemies leave a disintegrate effect and then either a powerup or coins. After that the
		/// entity is untagged, marked dead, stopped and given gravity, and its final step runs
		/// after a delay.
		/// </summary>
		private void kill(){
			if(IsPreloader){ return; }
				//Death
				AudioManager.Instance.PlayOneShot(_alienDieClip,1.0f); //AUDIO

				if(this.gameObject.tag=="Enemy"){
						AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_ELIMINATE,1);


						GameObject clone =  (GameObject)GameObject.Instantiate(_disintegrateAnim);
						clone.transform.SetParent(this.gameObject.transform);
						clone.transform.localPosition=Vector3.zero;
			
						Destroy(this.gameObject.GetComponentInChildren<FlashSprite>());
				}


				// Because of the && order, the powerup counter only advances on enemy kills; on a
				// miss the enemy drops coins instead.
				if(this.gameObject.tag=="Enemy" && pseudoRandomPowerup()){
					GameObject clone =(GameObject)GameObject.Instantiate(_powerup);
					clone.transform.SetParent(GameObject.Find("GameStage").transform);
					clone.transform.position=this.gameObject.transform.position;
					clone.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-2.5f,2.5f),Random.Range(5.0f,15.0f),0));
				} else if (this.gameObject.tag=="Enemy") {
					//spawn coins
					int coinCount = GameManager.Instance.CoinSpawnRate(this.gameObject.transform.position);
					for(int count=0; count<coinCount; count++){
				GameObject clone =(GameObject)GameObject.Instantiate(_coin);
				// Coins dropped here are flagged Temporary and thrown upward with a random
				// sideways spread.
				clone.GetComponent<PickUpCoin>().Temporary = true;
						clone.transform.SetParent(GameObject.Find("GameStage").transform);
						clone.transform.position=this.gameObject.transform.position;
						clone.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-15.0f,15.0f),Random.Range(20.0f,30.0f),0));
					}
				}



				string tag=this.gameObject.tag;//save reference before mark as untagged




				// Untagging before the player count below keeps this entity out of the "Player"
				// search, so isLastPlayer is true only if no other player is left.
				this.gameObject.tag="Untagged";
				_isDead=true;
				
				_collisionControl.setVelocityX(0);
				_collisionControl.setVelocityY(0);

				_collisionControl.setUseGravity(true);
			

				float prevY = this.gameObject.transform.position.y;

				bool isLastPlayer = (GameObject.FindGameObjectsWithTag("Player").Length==0 && tag=="Player");
				bool isBoss=this.gameObject.GetComponent<BossDeathDrops>()!=null;
				// Runs after the delay. For the last player, it restores the height from the
				// moment of death and hands over to checkContinue; for a boss, it disables this
				// component; for anything else, it sets the deferred-destroy flag.
				System.Action deathfn = delegate() {

						if(isLastPlayer){
								Vector3 newpos = this.gameObject.transform.position;
								newpos.y=prevY;
								this.gameObject.transform.position=newpos; //hack


								checkContinue();
						} else if(isBoss){

							this.enabled=false; //better than destroying the display
						
						} else {
							if(!this._willDestroy) this._willDestroy=true;
						}




												};
				// Enemies finish after 0.85 s and everything else after 2.5 s.
				float wait = tag=="Enemy"? 0.85f:2.5f;


				LeanTween.delayedCall(wait,deathfn);

				if(_charControl!=null){
								_charControl.OnDeath(); //player will not disappear
						}


				if(this.gameObject.GetComponentInChildren<ReticleAnimations>()){
					this.gameObject.GetComponentInChildren<ReticleAnimations>().RemoveSelf();
				}

				// The death event always receives a null bullet.
				if(this.EntityOnDeath!=null) EntityOnDeath(null);

		}

		private void checkContinue(){
				// The object is tagged as a player again, still marked dead and set for
				// destruction on the next Update, and ContinueOnEntityDeath receives this object.
				gameObject.tag="Player"; //if continue is granted, need this to not be recognized as dead player when another call to kill entity is called.
				_isDead=true;
				
				_collisionControl.setUseGravity(true);
				_willDestroy = true;
				GameEventManager.Instance.ContinueOnEntityDeath(gameObject);
		}



		private void respawn(){


				Vector3 newpos = base.transform.position;
				newpos.x +=	UnityEngine.Random.Range(-10,10);
				newpos.y +=	UnityEngine.Random.Range(-2,3);

				GameObject clone  = (GameObject)Object.Instantiate(_clone, newpos, base.transform.rotation);

				clone.GetComponent<Entity>().timeOut=3.0f;
				clone.GetComponent<CollisionControl2D>().setUseGravity(false);

		}

		/// <summary>
		/// A timed-out entity is marked dead so it cannot be killed again, falls under gravity, and
		/// is destroyed through _willDestroy after 0.5 s.
		/// </summary>
		private void despawn(){
				_isDead=true;
				
				_collisionControl.setVelocityY(0);
				_collisionControl.setUseGravity(true);

				new Sequence().RunActions(new object[] {
					LeanTween.delayedCall(0.5f, delegate() {
						this._willDestroy=true;
					})
				});


		}

		public bool IsDead(){
				return _isDead;
		}


		public void RemoveLifebar(){
			// Safe to call more than once: after the first call both references are null and it
			// returns at once.
			if(_lifeBarScript == null || _lifebar == null) return;
			_lifeBarScript.SetVisible(false);
			Destroy(_lifeBarScript);
			Destroy(_lifebar);
			_lifebar=null;
			_lifeBarScript=null;

		}


	#endregion

}
