/*
 * Moves the boss around RoomCenter in an endless chain of LeanTween local moves, where each leg's
 * completion callback starts the opposite leg. Start launches the chain and then calls
 * StartRandom, which switches later legs to random targets with a 2-second move and a 1-second
 * pause. SetHighGround changes the height band that later legs pick from. The chain stops when the
 * Entity on the same object reports death.
 */
using UnityEngine;

public class GunshipBossMovement : MonoBehaviour
{
	public Vector3 RoomCenter= new Vector3(28,5);
	private LTDescr _patrolLeft;
	private LTDescr _patrolRight;
	private bool _isHighGround;
	private bool _isRandom;
	private float _randX;
	private float _randY;
	/// <summary>
	/// _rest is the delay before each leg starts, and _period is how long the leg takes.
	/// </summary>
	private float _rest;
	private float _period;

	// Use this for initialization
	void Start ()
	{
		_isRandom = false;
		_period = 4f;
		_rest = 0.016f;
		// The first leg starts inside StartPatrol while _isRandom is still false, so it moves to
		// (RoomCenter.x + 0, RoomCenter.y) over 4 s after 0.016 s. Every leg after that uses
		// StartRandom's values.
		_randY = RoomCenter.y;
		StartPatrol();
		StartRandom();

		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void StartRandom()
	{
		_isRandom	=	true;
		_period		=  	2.0f;
		_rest		= 	1.0f;
	}

	public void SetHighGround(bool highGround)
	{
		_isHighGround = highGround;
	}

	public void StartPatrol()
	{
		// These are declared before they are assigned so each lambda can capture the other; the
		// reassignments below take effect before left() first runs.
		System.Action left = () => {};
		System.Action right = () => {};

		left = () =>
		{
			if(_isRandom)
			{
				if(_isHighGround)
				{
					_randX = Random.Range(-5.0f, 5.0f);
					// The minimum and maximum are equal, so on high ground the height is always
					// RoomCenter.y + 4.
					_randY = Random.Range(RoomCenter.y + 4.0f, RoomCenter.y + 4.0f);	
				}
				else
				{
					_randX = Random.Range(-5.0f, 5.0f);
					_randY = Random.Range(RoomCenter.y - 1.0f, RoomCenter.y + 4.0f);	
				}
			}
			_patrolLeft = LeanTween.moveLocal(gameObject, new Vector3(RoomCenter.x + _randX,_randY, 0), _period).setEase( LeanTweenType.easeOutSine ).setOnComplete(right).setDelay(_rest);
		};

		right = () =>
		{
			if(_isRandom)
			{
				if(_isHighGround)
				{
					_randX = Random.Range(-5.0f, 5.0f);
					_randY = Random.Range(RoomCenter.y + 4.0f, RoomCenter.y + 4.0f);	
				}
				else
				{
					_randX = Random.Range(-5.0f, 5.0f);
					_randY = Random.Range(RoomCenter.y - 1.0f, RoomCenter.y + 4.0f);	
				}
			}
			// A fresh _randX from -5 to 5 is drawn for this leg, so this target is not the mirror
			// of the previous one.
			_patrolRight = LeanTween.moveLocal(gameObject, new Vector3(RoomCenter.x - _randX,_randY, 0), _period).setEase( LeanTweenType.easeOutSine ).setOnComplete(left).setDelay(_rest);
		};

		left();
	}

	public void EntityOnDeath(Bullet bullet)
	{
		// Cancelling every tween on the object also drops the pending onComplete, which ends the
		// left/right chain.
		LeanTween.cancel(this.gameObject);
		this.enabled = false;
	}
}
