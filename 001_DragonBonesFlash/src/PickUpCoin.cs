using UnityEngine;

// DESC: A coin; it adds to the level's score, more with the mode's coin multiplier. A temporary one
// fades out when it is not picked up in time
public class PickUpCoin : PickUpBase
{
	public bool Temporary = false;
	private float _timeOut = 0f;

	void Update()
	{
		if (!Temporary || _owner != null) return;
		_timeOut += Time.deltaTime;
		if (_timeOut > 7)
			Destroy(gameObject);
	}

	protected override void doPickup(GameObject go)
	{
		base.doPickup(go);
		Instantiate(AssetManager.Instance.Load("Particles/CoinGet"), transform.position, new Quaternion());
		GameManager.Instance.AddScore(Mathf.RoundToInt(1f + GameManager.Instance.CoinMultiplier));
	}
}
