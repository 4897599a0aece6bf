/*
 * When its Entity dies, throws one power-up upward and a spray of temporary coins from the boss's
 * position. Everything is parented to GameStage.
 */
using UnityEngine;

// Marks an entity as a boss (Entity keeps a dead boss on screen) and spills its reward when it dies
public class BossDeathDrops : MonoBehaviour
{
	public int CoinMultiplier = 3;

	private Object _coin;
	private Object _powerup;

	void Awake ()
	{
		_coin		= AssetManager.Instance.Load("LevelDesign/GameStage/Objects/Coins");
		_powerup	= AssetManager.Instance.Load("PowerUp");
	}

	// Use this for initialization
	void Start ()
	{
		// Needs an Entity on the same object; the handler is attached in Start.
		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}

	public void EntityOnDeath(Bullet bullet)
	{
		// An object named GameStage must exist when the boss dies.
		Transform stage = GameObject.Find("GameStage").transform;

		GameObject power = (GameObject)Instantiate(_powerup);
		power.transform.SetParent(stage);
		power.transform.position = gameObject.transform.position;
		power.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, 15f, 0));

		// For example, a spawn rate of 4 with a multiplier of 3 gives 12 coins. Each coin gets a
		// random sideways velocity of -15 to 15 and an upward velocity of 20 to 30.
		int count = GameManager.Instance.CoinSpawnRate(gameObject.transform.position) * CoinMultiplier;
		for(int i = 0; i < count; i++)
		{
			GameObject coin = (GameObject)Instantiate(_coin);
			coin.GetComponent<PickUpCoin>().Temporary = true;
			coin.transform.SetParent(stage);
			coin.transform.position = gameObject.transform.position;
			coin.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-15.0f, 15.0f), Random.Range(20.0f, 30.0f), 0));
		}
	}
}
