using UnityEngine;

// DESC: Pulls the coins within its radius towards its object
public class CoinMagnet : MonoBehaviour
{
	public float Radius = 3;
	private const float SPEED = 8f;

	void FixedUpdate()
	{
		foreach (Collider2D c in Physics2D.OverlapCircleAll(transform.position, Radius))
		{
			if (c.GetComponent<PickUpCoin>() == null) continue;
			c.transform.position = Vector3.MoveTowards(c.transform.position, transform.position, SPEED * Time.fixedDeltaTime);
		}
	}
}
