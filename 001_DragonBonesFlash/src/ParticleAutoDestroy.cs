using UnityEngine;

// DESC: Destroys its object once its particle system has stopped playing
public class ParticleAutoDestroy : MonoBehaviour
{
	private ParticleSystem _particle;

	void Start()
	{
		_particle = GetComponent<ParticleSystem>();
	}

	void Update()
	{
		if (_particle == null || !_particle.IsAlive())
			Destroy(gameObject);
	}
}
