using UnityEngine;

// DESC: A moving platform: keeps how far it moved in the last physics step, so what stands on it moves along
public class ObstacleMove : MonoBehaviour
{
	public Vector3 DeltaPos = Vector3.zero;
	private Vector3 _lastPos;

	void Start()
	{
		_lastPos = transform.position;
	}

	void FixedUpdate()
	{
		DeltaPos = transform.position - _lastPos;
		_lastPos = transform.position;
	}
}
