/*
 * Drives a gunship boss through phases keyed to its remaining health fraction. Each phase switches
 * its guns, homing missiles, force field, movement height and three laser children, and some
 * phases summon soldiers. Every health-damage event runs the threshold checks in order. Each block
 * can raise Phase, so one hit that drops health far enough can pass several thresholds in the same
 * call. Delayed LeanTween calls finish each transition and recheck Phase before summoning. On
 * death the script lifts the armature, destroys obstacle children and lasers, and disables itself.
 */
using UnityEngine;
using System;

public class GunshipBossPhases : MonoBehaviour
{
	private Entity 				_entity;
	private BossForceField		_forcefield;
	private GunshipBossMovement	_movement;
	private GunshipBossGuns		_guns;
	private GunshipBossHMissiles _missiles;
	private GameObject			_laserC;
	private GameObject			_laserL;
	private GameObject			_laserR;
	private UnityEngine.Object _spawnParticle;

	/// <summary>
	/// Starts at 1 and rises by one per threshold crossed. After the fifth threshold it is 6, where
	/// no block matches.
	/// </summary>
	public int Phase;

	// Use this for initialization
	void Awake ()
	{		
		Phase 				= 1;
		_entity 			= gameObject.GetComponent<Entity>();		
		_forcefield 		= gameObject.GetComponent<BossForceField>();
		_movement			= gameObject.GetComponent<GunshipBossMovement>();
		_guns 				= gameObject.GetComponent<GunshipBossGuns>();
		_missiles 			= gameObject.GetComponent<GunshipBossHMissiles>();
		_laserC  			= gameObject.transform.Find("LaserCenter").gameObject;
		_laserL  			= gameObject.transform.Find("LaserLeft").gameObject;
		_laserR  			= gameObject.transform.Find("LaserRight").gameObject;
		_spawnParticle		= AssetManager.Instance.Load("Particles/teleport/teleport_anim");
		// The death-drop component is added at runtime, so the boss prefab does not need to carry
		// it.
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
		if(Phase == 1)
		{			
			if(_entity.GetPercHealth() <= 0.8666667f)
			{
				_guns.Activate(false);
				// Guns stop at once, but missiles only start 3 s later.
				LeanTween.delayedCall(3f,()=>_missiles.Activate(true));
				Phase++;
				_forcefield.Activate(true);
			}
		}

		if(Phase == 2)
		{			
			if (_entity.GetPercHealth() <= 0.73333335f)
			{
				_movement.SetHighGround(true);
				LeanTween.delayedCall(3f,()=>
				{
					_guns.Activate(true);
					// The delayed summon only happens if Phase is still 3 when the call fires. If
					// health has already crossed the next threshold, no soldiers come.
					if(Phase==3)
					{
						summonSoldiers();
						summonSoldiers();	
					}
				});
				LeanTween.delayedCall(12f,()=>
				{
					if(Phase==3)
					{
						summonSoldiers();
						summonSoldiers();	
					}
				});
				LeanTween.delayedCall(24f,()=>
				{
					// This fires 24 s later whatever the phase is at that point.
					_movement.SetHighGround(false);
				});
				_missiles.Activate(false);
				_forcefield.Activate(true);
				Phase++;
			}
		}

		if(Phase == 3)
		{
			if (_entity.GetPercHealth() <= 0.53333336f)
			{
				_movement.SetHighGround(false);
				_guns.Activate(false);
				summonSoldiers();
				summonSoldiers();
				LeanTween.delayedCall(3f,()=>
				{
					// EntityOnDeath destroys the lasers, and Unity's null check is true for
					// destroyed objects. This skips the activation when the boss died during the
					// delay.
					if(_laserC == null) return;
					_laserC.SetActive(true);
					_laserL.SetActive(true);
					_laserR.SetActive(true);
				});
				_forcefield.Activate(true);
				Phase++;
			}
		}

		if(Phase == 4)
		{
			if (_entity.GetPercHealth() <= 0.33333334f)
			{
				_laserC.SetActive(false);
				_laserL.SetActive(false);
				_laserR.SetActive(false);

				_movement.SetHighGround(true);
				LeanTween.delayedCall(3f,()=>
				{
					_guns.Activate(true);
					if(Phase==5)
					{
						summonSoldiers();
						summonSoldiers();	
					}
				});
				LeanTween.delayedCall(12f,()=>
				{
					if(Phase==5)
					{
						summonSoldiers();
						summonSoldiers();	
					}
				});	
				LeanTween.delayedCall(24f,()=>
				{
					if(Phase==5)
					{
						summonSoldiers();
						summonSoldiers();	
					}
				});
				LeanTween.delayedCall(36f,()=>
				{
					_movement.SetHighGround(false);
				});
				_missiles.Activate(false);
				_forcefield.Activate(true);
				Phase++;
			}
		}

		if(Phase == 5)
		{
			if(_entity.GetPercHealth() <= 0.2f)
			{
				_forcefield.Activate(true);
				summonSoldiers();
				summonSoldiers();	
				_guns.Activate(false);
				LeanTween.delayedCall(3f,()=>
				{
					if(_laserC == null) return;
					_laserC.SetActive(true);
					_laserL.SetActive(true);
					_laserR.SetActive(true);
					// Burst is set before Activate, which resets the burst counters and cooldown,
					// so the new value applies from the first volley.
					_missiles.Burst = 1;
					_missiles.Activate(true);
				});

				Phase++;
			}
		}
	}

	/// <summary>
	/// The spawn point is picked once, up to 6 units either side of the boss and 5 below it, in the
	/// parent's local space. The spawn effect appears after 0.016 s and the soldier after 0.6 s,
	/// both at that point.
	/// </summary>
	void summonSoldiers()
	{
		string enemy = "Enemies/SoldierHunter";
		Vector3 spawnPos = gameObject.transform.localPosition + new Vector3(UnityEngine.Random.Range(-6f,6f),-5f,0);
		LeanTween.delayedCall(0.016f, () => 
		{
			// These guards stop a delayed call from touching a boss that was destroyed before it
			// fired.
			if(this != null && gameObject != null)
			{
				GameObject spawnEffect = (GameObject)Instantiate(_spawnParticle, spawnPos, new Quaternion());                    
				spawnEffect.transform.SetParent(gameObject.transform.parent, false);
			}
		});                                           

		LeanTween.delayedCall(0.6f, () =>
		{
			if(this != null && gameObject != null)
			{
				// The level values are swapped in only around Instantiate and the soldier setup,
				// then restored. Only code run inside this block sees level 4 and soldier level 2.
				int prevLv = GameManager.Instance.CurrentLevel;
				int prevSoldierLevel = GameManager.Instance.SoldierLevel;
				GameManager.Instance.CurrentLevel = 4;
				GameManager.Instance.SoldierLevel = 2;
				GameObject soldier = (GameObject)Instantiate(AssetManager.Instance.Load(enemy));
				soldier.GetComponent<Entity>().timeOut 				= -1;
				soldier.GetComponent<SoldierShoot>().BulletLife 		= 1;
				soldier.transform.SetParent(gameObject.transform.parent, false);
				soldier.transform.localPosition	= spawnPos;
				soldier.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1, 0.0f));
				EnemyAIBase eai = soldier.GetComponent<EnemyAIBase>();
				if (eai!=null)
					eai.SetCurrentTarget(_guns.GetCurrentTarget());
				GameManager.Instance.CurrentLevel = prevLv;
				GameManager.Instance.SoldierLevel = prevSoldierLevel;
			}
		});
	}

	public void EntityOnDeath(Bullet bullet)
	{		
		// Lifts the Armature child to local y 1.75 over 0.125 s.
		LeanTween.moveLocalY(gameObject.transform.Find("Armature").gameObject, 1.75f, 0.125f);
		ObstacleMove[] tempObsts = gameObject.GetComponentsInChildren<ObstacleMove>();
		foreach(ObstacleMove obs in tempObsts)
		{
			Destroy(obs.gameObject);
		}

		Destroy(_laserC);
		Destroy(_laserL);
		Destroy(_laserR);
		this.enabled = false;
	}
}
