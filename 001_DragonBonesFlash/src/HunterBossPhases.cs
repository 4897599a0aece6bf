using UnityEngine;

// The hunter boss's phases: each drop of health raises its force field and swaps its weapons.
// HunterBossMovement reads Phase to pick the weapon that comes back after a swap.
public class HunterBossPhases : MonoBehaviour
{
	private Entity 				_entity;
	private BossForceField		_forcefield;
	private HunterBossGuns		_guns;
	private HunterBossHMissiles	_missiles;

	public int Phase;

	// Use this for initialization
	void Awake ()
	{
		Phase 				= 1;
		_entity 			= gameObject.GetComponent<Entity>();
		_forcefield 		= gameObject.GetComponent<BossForceField>();
		_guns 				= gameObject.GetComponent<HunterBossGuns>();
		_missiles 			= gameObject.GetComponent<HunterBossHMissiles>();
		gameObject.AddComponent<BossDeathDrops>();
	}

	// Use this for initialization
	void Start ()
	{
		gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void EntityOnHealthDamage(Bullet bullet)
	{
		if(Phase == 1 && _entity.GetPercHealth() <= 0.8f)
		{
			_guns.Unclamp();
			_forcefield.Activate(true);
			Phase++;
		}

		if(Phase == 2 && _entity.GetPercHealth() <= 0.6f)
		{
			_guns.Activate(false);
			LeanTween.delayedCall(gameObject, 3f,()=>_missiles.Activate(true));
			_forcefield.Activate(true);
			Phase++;
		}

		if(Phase == 3 && _entity.GetPercHealth() <= 0.4f)
		{
			_missiles.Activate(false);
			LeanTween.delayedCall(gameObject, 3f,()=>_guns.Activate(true));
			_forcefield.Activate(true);
			Phase++;
		}

		if(Phase == 4 && _entity.GetPercHealth() <= 0.2f)
		{
			_missiles.Minimize();
			_forcefield.Activate(true);
			Phase++;
		}
	}

	public void EntityOnDeath(Bullet bullet)
	{
		LeanTween.cancel(gameObject);
		_guns.Activate(false);
		_missiles.Activate(false);
		this.enabled = false;
	}
}
