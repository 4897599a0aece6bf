/*
 * Draws a sweeping vision cone as a runtime child mesh and uses it to lock onto players. Each
 * update the facing angle sweeps while nothing is locked, and a fan of raycasts plus extra rays
 * toward a nearby box collider builds the cone's vertices. A player hit by a ray becomes the
 * target, which starts the Timeout countdown, plays an effect and sends OnVisionLocked. While the
 * countdown runs, the mesh is cleared and the sweep pauses. Once the countdown ends, the target is
 * dropped with OnVisionLost if it is out of range or out of sight. The owner's Entity death event
 * stops further mesh rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisionMesh : MonoBehaviour {
	/// <summary>
	/// Speed is degrees per second of sweep, Arc the cone width in degrees, Range the ray length
	/// and Timeout the seconds a lock lasts.
	/// </summary>
	public float Speed = 30,
					Arc = 20,
					Range = 8, 
					Timeout = 2,
					StartAngle = 0;
	/// <summary>
	/// Both must differ from -1 to bound the sweep; left at -1, the cone rotates freely.
	/// </summary>
	public float MinAngle = -1, MaxAngle = -1;
	/// <summary>
	/// Cleared on death so Update stops rebuilding the mesh.
	/// </summary>
	bool _willUpdate = true;
	
	// cache
	public Material VisionMat;
	GameObject _cone, _currentTarget, _camera;
	MeshFilter _meshFilter;
	MeshRenderer _meshRenderer;
	List<Vector2> _vertex;
	Vector3[] _vArray;
	int[] _tris;
	Vector2[] _uvs;
	/// <summary>
	/// _facing is the current sweep angle in degrees; _curTime counts down the lock and is 0 when
	/// no lock is running.
	/// </summary>
	float _facing, _curTime;

    void Awake() {
    }
	
    // Initialization
    protected void Start () {
		_cone = new GameObject();
		_cone.name = "Vision";
		_cone.transform.SetParent(this.gameObject.transform);
		_cone.transform.localPosition = new Vector3();
		Mesh _newMesh = new Mesh ();
        updateMesh(_newMesh);
        // Mesh Filter
		_meshFilter = _cone.AddComponent<MeshFilter>();
		_meshRenderer = _cone.AddComponent<MeshRenderer>();
        _meshFilter.mesh = _newMesh;
        _meshRenderer.material = VisionMat;
        _meshRenderer.material.color = new Color(1,0,0,0.5f);
        _meshRenderer.receiveShadows = false;
        _meshRenderer.useLightProbes = false;
        _meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        _meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

	Color oldColor = _cone.GetComponent<Renderer>().material.color;
	_cone.GetComponent<Renderer>().material.color = oldColor;
	_facing = StartAngle;
	_cone.GetComponent<Renderer>().sortingLayerName = "Characters";
	_cone.GetComponent<Renderer>().sortingOrder= -1;
	_camera = GameObject.FindGameObjectWithTag( "MainCamera");
		// The GameObject must carry an Entity component, or subscribing throws.
		this.gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}

	/// <summary>
	/// Compares only the lengths of the x,y parts, ignoring direction, with a 0.2 tolerance.
	/// </summary>
	bool approxPoint( Vector3 v1, Vector3 v2 ) {
		float mag1 = Mathf.Sqrt(Mathf.Pow(v1.y, 2.0f) + Mathf.Pow(v1.x, 2.0f));
		float mag2 = Mathf.Sqrt(Mathf.Pow(v2.y, 2.0f) + Mathf.Pow(v2.x, 2.0f));
		return Mathf.Abs( mag1 - mag2 ) < 0.2f; 
	}

	// Prepares mesh
	void updateMesh(Mesh mesh) {
		mesh.Clear();
		_vertex = new List<Vector2>();
		int obstacleMask = 1 << LayerMask.NameToLayer("Obstacles" );
		obstacleMask |= 1 << LayerMask.NameToLayer( "Destructibles" );
		obstacleMask |= 1 << LayerMask.NameToLayer("Players" );
		Vector2 pos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);

		float _radius = Range;
		float _fov = Arc;
		// Returns at most one collider in range, which is the only candidate for the extra corner
		// rays below.
		Collider2D c = Physics2D.OverlapCircle( pos, _radius, obstacleMask);

		// Example: Arc 20 gives 4, and the inclusive loop below casts 5 rays.
		float rayCt = Mathf.Ceil(_fov / 5.0f);
		float startAngle =  - _fov;

        Vector3 _fm = gameObject.transform.forward;
        _fm.z = 0;
        float _dAngle = Vector3.Angle( _fm ,  new Vector3(1.0f, 0, 0));
		if (_fm.y > 0) {
			_dAngle *= -1;
		}

        Vector2 _targetHit;
        for ( int i = 0; i <= rayCt; ++i ) {
            // With Arc 20 and rayCt 4 the steps are -20,-10,0,10,20, and subtracting Arc/2 puts
            // the rays at facing-30 through facing+10.
            float targetA = _fov * 2.0f / rayCt * (i - 2);
			Vector2 targetA_v = new Vector2(Mathf.Cos((_facing + targetA - _fov / 2) * Mathf.Deg2Rad) * _radius, Mathf.Sin((_facing + targetA - _fov / 2) * Mathf.Deg2Rad) * _radius);
			RaycastHit2D rayc = Physics2D.Raycast( pos, targetA_v , _radius, obstacleMask);
			if (rayc.collider != null) {
				// A hit stores the hit point in local space; a miss stores the full-length ray
				// vector itself as the vertex.
				_vertex.Add( (Vector2) transform.InverseTransformPoint((Vector3)(rayc.point )) );
				// will be found by targetUnit, or keep at the first unit it find, for now work perfect and look like it might do just as goods
				if ( rayc.collider && rayc.collider.gameObject.layer == LayerMask.NameToLayer("Players") && _currentTarget == null)  {
					// Only the first player seen locks; later hits are ignored while a target is
					// held.
					setCurrentTarget( rayc.collider.gameObject );
				}
			} else {
				_vertex.Add( targetA_v );
			}
        }

		/* extra point calculation
		 */

		Collider2D target = c;
		if (target != null && (target as BoxCollider2D) ) {
			Vector3 offset = target.gameObject.transform.position;
            float angleTo = Mathf.Atan2(offset.y - gameObject.transform.position.y, offset.x - gameObject.transform.position.x);
			angleTo *= Mathf.Rad2Deg;
			if (angleTo < 0) angleTo += 360;

            // smaller than _fov - 6 to prevent ray overlap prevention
			bool validAngle = Mathf.Abs( angleTo-_facing ) < (_fov-6);
			if( validAngle ) { 
				// Corners are inset by 0.05 and converted to local space, and those local
				// positions are used as ray directions from the world position.
				Vector3 bottomLeft  = transform.InverseTransformPoint( new Vector2( target.bounds.min.x+0.05f, target.bounds.min.y+0.05f) );
				Vector3 topLeft  = transform.InverseTransformPoint( new Vector2( target.bounds.min.x+0.05f, target.bounds.max.y-0.05f) );
				Vector3 bottomRight = transform.InverseTransformPoint( new Vector2( target.bounds.max.x-0.05f, target.bounds.min.y+0.05f) );
				Vector3 topRight = transform.InverseTransformPoint( new Vector2( target.bounds.max.x-0.05f, target.bounds.max.y-0.05f) );

				RaycastHit2D bottomLeftHit = Physics2D.Raycast( pos, (Vector2)bottomLeft , _radius, obstacleMask);
				RaycastHit2D topLeftHit = Physics2D.Raycast( pos, (Vector2)topLeft , _radius, obstacleMask);
				RaycastHit2D bottomRightHit = Physics2D.Raycast( pos, (Vector2)bottomRight , _radius, obstacleMask);
				RaycastHit2D topRightHit = Physics2D.Raycast( pos, (Vector2)topRight , _radius, obstacleMask);
				// A vertex is added only when a ray actually reaches this collider and not
				// something in front of it.
				if (bottomLeftHit.collider == target) _vertex.Add( (Vector2) transform.InverseTransformPoint((Vector3)(bottomLeftHit.point )) );
				if (topLeftHit.collider == target) _vertex.Add( (Vector2) transform.InverseTransformPoint((Vector3)(topLeftHit.point )) );
				if (bottomRightHit.collider == target) _vertex.Add( (Vector2) transform.InverseTransformPoint((Vector3)(bottomRightHit.point )) );
				if (topRightHit.collider == target) _vertex.Add( (Vector2) transform.InverseTransformPoint((Vector3)(topRightHit.point )) );
				// targeted
				if ( (bottomLeftHit.collider == target || topLeftHit.collider == target || bottomRightHit.collider == target  || topRightHit.collider == target ) &&  target.gameObject.layer == LayerMask.NameToLayer("Players") && _currentTarget == null)  {
					setCurrentTarget( target.gameObject );
				}
			}
		}
		// The origin at index 0 is the shared centre of the triangle fan.
		_vertex.Insert( 0, (Vector2)new Vector3(0,0,0));
		_vArray = new Vector3[_vertex.Count];
		for ( int i = 0; i < _vArray.Length; ++i ) {
			_vArray[i] = new Vector3(_vertex[i].x, _vertex[i].y, 0.0f);
		}
		mesh.vertices = _vArray;
		
		/* Triangles
		 */
		
		int trisSize = (_vArray.Length - 2) * 3;
		_tris = new int[trisSize];
		int ptr = 0;
		
		int t1 = 0;
		int t2 = 1;
		int t3 = 2;
		for (int i = 0; i < trisSize; i += 3) {
			_tris[ptr++] = t1;
			_tris[ptr++] = t2;
			_tris[ptr++] = t3;
			Debug.DrawLine( transform.TransformPoint(_vArray[t1]), transform.TransformPoint(_vArray[t2])  );
			Debug.DrawLine( transform.TransformPoint(_vArray[t2]), transform.TransformPoint(_vArray[t3])  );
			Debug.DrawLine( transform.TransformPoint(_vArray[t3]), transform.TransformPoint(_vArray[t1])  );
			t2 ++;
			t3 ++;
				
		}
		
		mesh.triangles = _tris;

		_uvs = new Vector2[ _vertex.Count ];
		for(int i = 0; i < _vertex.Count; ++i ){
			// UVs simply alternate between the two corners of the texture.
			if( i % 2 == 0 ){
				_uvs[i] = new Vector2(0,0);
			} else {
				_uvs[i] = new Vector2(1,1);
			}
		}
		mesh.uv = _uvs;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Orders points around the origin clockwise starting from straight up; collinear points put
	/// the farther one first.
	/// </summary>
	bool clockLess( Vector2 a, Vector2 b) {
		Vector2 center = Vector2.zero;
		if (a.x - center.x >= 0 && b.x - center.x < 0)
		    return true;
		if (a.x - center.x < 0 && b.x - center.x >= 0)
		    return false;
		if (a.x - center.x == 0 && b.x - center.x == 0) {
		    if (a.y - center.y >= 0 || b.y - center.y >= 0)
		        return a.y > b.y;
		    return b.y > a.y;
		}
	 
	    // compute the cross product of vectors (center -> a) x (center -> b)
	    float det = (a.x - center.x) * (b.y - center.y) - (b.x - center.x) * (a.y - center.y);
	    if (det < 0)
	        return true;
	    if (det > 0)
	        return false;
	 
	    // points a and b are on the same line from the center
	    // check which point is closer to the center
	    float d1 = (a.x - center.x) * (a.x - center.x) + (a.y - center.y) * (a.y - center.y);
	    float d2 = (b.x - center.x) * (b.x - center.x) + (b.y - center.y) * (b.y - center.y);
	    return d1 > d2;
	}

    // Update is called once per frame
    protected void Update () {
	    // Lock countdown, clamped so the equality tests against 0 below can succeed.
	    _curTime = Mathf.Max(0, _curTime - Time.deltaTime);
		// The cone is only built within 30 units of the camera; otherwise the mesh is emptied.
		if( GOMacros.getDistanceTo(this.gameObject , _camera ) <= 30 ){
	        if (_curTime == 0) {
				updateAngle ();
				if (_willUpdate) { updateMesh (_meshFilter.mesh); }
	    	} else {
				_meshFilter.mesh.Clear ();
	    	}
		} else {
	  		_meshFilter.mesh.Clear();
		}
		
		// Only checked once the lock countdown ends; the target is dropped beyond Range+0.5 or
		// when the nearest ray hit is an obstacle.
		if( _currentTarget && _curTime == 0){
			float angleTo = GOMacros.getAngleTo(this.gameObject, _currentTarget);
			bool hasLineOfSight = this.gameObject.checkLineOfSight( _currentTarget.GetComponent<BoxCollider2D>(),  (Vector2)GOMacros.getGlobalPos(this.gameObject), angleTo, Range) ;
			bool validAngle = Mathf.Abs(angleTo - _facing) < Arc;
			if ( ( ! (GOMacros.getDistanceTo(this.gameObject, _currentTarget) < Range+0.5f ) ) || ! hasLineOfSight ) {
				_currentTarget = null;
				this.gameObject.SendMessage("OnVisionLost", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	
	}
	
	void updateAngle () {
		if (_currentTarget == null) {
			// The sweep advances only while nothing is locked, wrapping back after 360.
			_facing += Speed * Time.deltaTime;
			if (_facing > 360) { _facing -= 360; }
			if (MinAngle != -1 && MaxAngle != -1) {
					// Leaving the MinAngle..MaxAngle window reverses the sweep direction by
					// negating Speed.
					if (_facing < MinAngle || _facing > MaxAngle) { Speed *= -1; }
			}
	    }
    }

	void EntityOnDeath(Bullet bullet){
		_willUpdate = false;
		_meshFilter.mesh.Clear ();
	}

	void setCurrentTarget( GameObject go ) { 
	    // New locks are ignored while a countdown is running, so a held target is not replaced.
	    if (_curTime != 0) { return; }
	    _curTime = Timeout;
		_currentTarget = go;
		GameObject pGo = (GameObject)GameObject.Instantiate( AssetManager.Instance.Load("YellowExplosion"), gameObject.transform.position, gameObject.transform.rotation );
		ParticleSystem ps = pGo.GetComponent<ParticleSystem>();
		ps.Play();
		ps.GetComponent<Renderer>().sortingLayerName = "Animations"; 
		pGo.AddComponent<ParticleAutoDestroy>();
		// The effect follows the target by becoming its child.
		ps.transform.SetParent(_currentTarget.transform);
		ps.transform.localPosition = Vector3.zero;
		this.gameObject.SendMessage("OnVisionLocked", _currentTarget, SendMessageOptions.DontRequireReceiver);
	}	
}
