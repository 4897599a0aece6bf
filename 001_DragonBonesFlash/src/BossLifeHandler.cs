using UnityEngine;

// The boss life bar of the in-game UI (CanvasUI/BossLife): its bars follow the boss it is given
public class BossLifeHandler : MonoBehaviour
{
	public GameObject HealthBar;
	public GameObject ShieldBar;

	private Entity _target;

	public void SetTarget(GameObject target)
	{
		_target = target.GetComponent<Entity>();
		refresh();
	}

	// Update is called once per frame
	void Update ()
	{
		refresh();
	}

	private void refresh()
	{
		if(_target == null)
			return;
		if(HealthBar != null)
			GOMacros.SetScale(HealthBar, _target.GetPercHealth(), 1, 1);
		if(ShieldBar != null)
			GOMacros.SetScale(ShieldBar, _target.GetPercShield(), 1, 1);
		if(_target.IsDead())
			gameObject.SetActive(false);
	}
}
