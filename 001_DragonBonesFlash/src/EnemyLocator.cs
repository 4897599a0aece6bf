using UnityEngine;

// A pointer on the in-game UI towards an enemy away from the camera. With AutoUpdate it follows
// the nearest enemy; without, the one it is given, and it goes once that one is dead.
public class EnemyLocator : MonoBehaviour
{
	public bool AutoUpdate = true;
	public GameObject Target;
	public float Radius = 200f;				// Distance of the pointer from the screen centre
	public float VisibleDistance = 10f;		// Enemies this close to the camera get no pointer

	private GameObject _camera;

	// Use this for initialization
	void Start ()
	{
		_camera = GameObject.FindGameObjectWithTag("MainCamera");
	}

	// Update is called once per frame
	void Update ()
	{
		if(AutoUpdate)
			Target = nearestEnemy();

		// dead enemies are untagged
		if(Target == null || Target.tag != "Enemy")
		{
			if(AutoUpdate)
				GOMacros.SetVisible(gameObject, false);
			else
				Destroy(gameObject);
			return;
		}

		GOMacros.SetVisible(gameObject, GOMacros.getDistanceTo(_camera, Target) > VisibleDistance);
		float angle = GOMacros.getAngleTo(_camera, Target);
		GOMacros.SetLocalRotation(gameObject, 0, 0, angle);
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * Radius, Mathf.Sin(angle * Mathf.Deg2Rad) * Radius);
	}

	private GameObject nearestEnemy()
	{
		GameObject nearest = null;
		foreach(GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
		{
			if(nearest == null || GOMacros.getDistanceTo(_camera, enemy) < GOMacros.getDistanceTo(_camera, nearest))
				nearest = enemy;
		}
		return nearest;
	}
}
