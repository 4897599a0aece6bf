using UnityEngine;

// A target reticle over an entity: it spins while shown, and shrinks away when its entity dies
public class ReticleAnimations : MonoBehaviour
{
	public float Speed = 90f;		// Degrees per second

	// Update is called once per frame
	void Update ()
	{
		Vector3 angles = gameObject.transform.localEulerAngles;
		angles.z -= Speed * Time.deltaTime;
		gameObject.transform.localEulerAngles = angles;
	}

	public void RemoveSelf()
	{
		LeanTween.scale(gameObject, Vector3.zero, 0.2f).setOnComplete(() => {
			Destroy(gameObject);
		});
	}
}
