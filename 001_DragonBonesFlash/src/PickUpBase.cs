using UnityEngine;

// DESC: Base of every pick-up: each physics step it looks for a player within its radius and
// hands itself to the first one it finds through doPickup
public class PickUpBase : MonoBehaviour
{
	protected float _radius = 1;
	protected GameObject _owner;

	protected void FixedUpdate()
	{
		if (_owner != null) return;
		Collider2D player = Physics2D.OverlapCircle(transform.position, _radius, 1 << LayerMask.NameToLayer("Players"));
		if (player != null)
			doPickup(player.gameObject);
	}

	protected virtual void doPickup(GameObject go)
	{
		_owner = go;
		Destroy(gameObject);
	}
}
