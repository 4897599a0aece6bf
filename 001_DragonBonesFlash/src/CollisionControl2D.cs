using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(LayerMask))]
public class CollisionControl2D : MonoBehaviour
{
    public event CollisionEvent CCBounceCheck = null;
    public delegate void CollisionEvent(GameObject wall);

    public event CollisionEvent CCFloorCheck = null;

    public event CollisionEvent CCCeilingCheck = null;

    public event CollisionEvent CCRightEdgeCheck = null;

    public event CollisionEvent CCLeftEdgeCheck = null;

    public event CollisionEvent CCWallJump = null;

    public event CollisionEvent CCLeftWallCheck = null;

    public event CollisionEvent CCRightWallCheck = null;

    public bool UpdateOffCamera = true;
    
    // Multi Raycasting Options
    private const float _skinWidth = 0.015f;
    public int HRayCount = 4;
    public int VRayCount = 4;
    private float _hRaySpacing;
    private float _vRaySpacing;
    private GameObject _camera;
    
    // BoxCollider components
    private BoxCollider2D _boxCollider;
    private struct RaycastOrigins //This is to save the info from the edges of the box & where we will cast the rays
    {
        public Vector2 topLeft, topRight;
        public Vector2 botLeft, botRight;
    }
    public LayerMask CollisionMask; //A layer for objects that the controller will collide with
    
    // Movement Variables
    public float jumpHeight = 7f;
    public float timeToApex = 0.5f;
    public float gravity;
    public float jumpVelocity;
    public bool isStatic = false;
    public bool UseGravity;
    
    public float friction = 0f;
    public float bounce = 0f;
    private bool _didBounceY = false;
    private bool _didBounceX = false;
    
    private Vector3 _velocity; //Letting the object to have a vertical/horizontal gravity and a vertical/horizontal jump
    private Vector3 _platformDiffs;
    private Rigidbody2D _rigidBody;
    private float _smoothX;
    private float _smoothY;
    private float _smoothZ;

    private bool _onPlatformVertical = false; //Starting status for platforms
    private bool _noLag;
    private float _delta;

    private float _dirX;
    private float _dirY;
    private bool _didCollide;
    private float _rayLength;

    private bool _didAddJump = false;
    private Bounds _tempBounds;
    private bool _badFrameSkip;
    private float _prevDelta;
    
    private bool[] _edges = new bool[2];
    
    // Collisions detection
    public struct CurrentCollisions
    {
        public bool above, below;
        public bool left, right;
        
        public GameObject objectY;
        public ObstacleMove platformY;
        
        public GameObject objectX;
        public ObstacleMove platformX;

        public void Reset()
        {
            above = false;
            below = false;
            left = false;
            right = false;
        }
    }

    public CurrentCollisions FrameCollisions;
    private RaycastOrigins _raycastOrigins; //Creating the above Raycast
    
    // Use this for initialization
    private void Awake() //First use of initialization
    {
        _boxCollider = gameObject.GetComponent<BoxCollider2D>(); //Saving the BoxCollider2D component
        UpdateRaycastOrigins(); //Owning the Raycast
        CalculateRaySpacing(); //Setting the gap between each of the Raycasts
        calculateGravity(); //Calculating the gravity formula
        
        FrameCollisions = new CurrentCollisions();
        _velocity = new Vector3();
        _platformDiffs = new Vector3();
        _badFrameSkip = false;
    }

    void OnDestroy() {
        CCBounceCheck = null;
        CCFloorCheck = null;
        CCCeilingCheck = null;
        CCRightEdgeCheck = null;
        CCLeftEdgeCheck = null;
        CCWallJump = null;
        CCLeftWallCheck = null;
        CCRightWallCheck = null;
    }

    // Use this for initialization
    private void Start()
    {
        _rigidBody = gameObject.GetComponent<Rigidbody2D>();
        if (_rigidBody == null) {
            _rigidBody = gameObject.AddComponent<Rigidbody2D>();
            _rigidBody.useAutoMass = false;
            _rigidBody.mass = 1;
            _rigidBody.drag = 0;
            _rigidBody.angularDrag = 0;
            _rigidBody.gravityScale = 1;
            _rigidBody.isKinematic = true;
            _rigidBody.interpolation = RigidbodyInterpolation2D.None;
            _rigidBody.sleepMode = RigidbodySleepMode2D.StartAsleep;
            _rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
            _rigidBody.constraints = RigidbodyConstraints2D.FreezeAll;
        }
        
        _camera = GameObject.FindGameObjectWithTag("MainCamera");
    }
    
    public void calculateGravity()
    {
        gravity = -(2 * jumpHeight / Mathf.Pow(timeToApex, 2));
        jumpVelocity = Mathf.Abs(gravity) * timeToApex; 
    }

    private bool lagCheck()
    {
        return Mathf.Abs(_velocity.y * Time.deltaTime) <= 0.7f && Time.deltaTime <= 0.32f;
    }
    
    // Update is called once per frame
    private void Update()
    {
    }

    private void FixedUpdate()
    {
        if (_camera == null) {
            _camera = GameObject.FindGameObjectWithTag("MainCamera");
        }
        if (gameObject.getDistanceTo(_camera) <= 30 || UpdateOffCamera)
        {
            if (_rigidBody.IsSleeping())
            {
                _rigidBody.WakeUp();
            }
            Move(_velocity * Time.fixedDeltaTime);
            if(UseGravity && !FrameCollisions.below)
                _velocity.y += gravity * Time.fixedDeltaTime;

        }
        else
        {
            if(_rigidBody.IsAwake())
            {
                _rigidBody.Sleep();
            }
        }

        if (UseGravity && FrameCollisions.below && friction > 0 && Mathf.Abs(_velocity.x) > 1)
        {
            _velocity.x -= _velocity.x * friction;
            if (Mathf.Abs(_velocity.x) < 1)
            {
                _velocity.x = 0;
            }
        }

        if (_didBounceY && bounce > 0)
        {
            _didBounceY = false;
            _velocity.y *= -1 * bounce;
            if (CCBounceCheck != null) CCBounceCheck(FrameCollisions.objectY);
        } 
        if (_didBounceX && bounce > 0)
        {
            _didBounceX = false;
            _velocity.x *= -1 * bounce;
            if (CCBounceCheck != null) CCBounceCheck(FrameCollisions.objectX);
        } 
        
    }

    public void setUseGravity(bool useGravity)
    {
        UseGravity = useGravity;
    }

    public void setVelocityX(float x)
    {
        _velocity.x = x;
    }

    public void setVelocityY(float y)
    {
        _velocity.y = y;
    }

    public Vector3 GetVelocity()
    {
        return _velocity;
    }
    
    public void AddVelocity(Vector3 velocity)  //This is to control the VELOCITY AMOUNT right before it move, both horizontal and vertical
    {
        if (velocity.y > 0f) //True if the object jump at least once
        {
            _didAddJump = true; //Yes it did jump
        }

        var tmpX = _velocity.x += velocity.x;
        _velocity.x = Mathf.SmoothDamp(_velocity.x, tmpX, ref _smoothX, 0.1f);
        _velocity.y += velocity.y;
        _velocity.z += velocity.z;
        
        FrameCollisions.platformY = null; //Clear the platform information
        _onPlatformVertical = false; //No platform
    }


    private bool approximateVertical(Bounds boxA, Bounds boxB, float dirY) {
        if (dirY > 0) {
            return Mathf.Abs(boxB.min.y - boxA.max.y) < 0.5f;
        }
        return Mathf.Abs(boxB.max.y - boxA.min.y) < 0.5f;
    }

    private bool approximateHorizontal(Bounds boxA, Bounds boxB, float dirX)
    {
        if (dirX > 0) {
            return Mathf.Abs(boxB.min.x - boxA.max.x) < 0.5f;
        }
        return Mathf.Abs(boxB.max.x - boxA.min.x) < 0.5f;
    }
    
    void VerticalCollisions(ref Vector3 velocity)
    {
        _dirY = Mathf.Sign(velocity.y); //Getting the sign of the velocity so we know whether the object moves up or down
        _rayLength = Mathf.Abs(velocity.y) + _skinWidth;  //Getting the total length of the ray using the velocity of this step +_skinWidth
        _didCollide = false;  //Starting no collision with anything
        FrameCollisions.objectY = null; //Setting this to null, we check in there *IF* it collide with something
        FrameCollisions.platformY = null; //Same as above for the platform

        _edges[0] = false; 
        _edges[1] = false;
        
        for (var i = 0; i < VRayCount; i++) //Looping with the raycast count
        {
            // ternary operator to find ray origin point, depending on DirY
            var rayOrigin = (_dirY == -1f || _onPlatformVertical)
                ? _raycastOrigins.botLeft //Bottom when falling or on a platform
                : _raycastOrigins.topLeft; //Top otherwise

            rayOrigin += Vector2.right * (_vRaySpacing * i + velocity.x); //Spreading the rays along the box width

            _boxCollider.enabled = false; //Turn off the collider so the Raycast doesn't hit its own collider
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * _dirY, _rayLength, CollisionMask); //Me? Being a hit?
            _boxCollider.enabled = true; //Turn on the collider again
            
            //Use this for debugging
            Debug.DrawRay(rayOrigin, Vector2.up * (_rayLength * _dirY), Color.red); //I've made the ray draw as red color so you can confirm it is working or not

            if (hit.collider != null) //Raycast touched any collision? YES
            {
                if(hit.collider.gameObject == gameObject) continue; //This check is to ignore the raycast if it hits its own collider
                
                if(hit.collider.gameObject.tag == "PassPlatform" && _dirY > 0) continue; //This check is to ignore the platforms if jumping

                if(hit.collider.gameObject.tag == "PassPlatform" && hit.distance == 0) continue; //This is to know if the player touch the passing platform

                if (hit.collider as BoxCollider2D) //Do the follow below. Only body-colliders will return as true
                {
                    velocity.y = (hit.distance - _skinWidth) * _dirY; //Clamping the movement to the hit distance
                    _rayLength = hit.distance + 0.05f; 

                    _didCollide = true; //Contact made, oh yeah!
                    FrameCollisions.objectY = hit.collider.gameObject; //Flagging the object

                    if(FrameCollisions.objectY.tag == "MovingPlatform") //Its the platform script attached. Handling the platform information
                    {
                        FrameCollisions.platformY = hit.collider.gameObject.GetComponent<ObstacleMove>();
                        _onPlatformVertical = true;
                    }
                    
                    if(i == 0)
                        _edges[0] = true;
                    else if(i == VRayCount - 1)
                        _edges[1] = true;

                    _didBounceY = true;
                }
            }
        }

        onEdgeCheck(_edges);
        
        if (_didCollide)
        {
            if (_dirY == -1) //Colliding with the floor
            {
                FrameCollisions.below = true; 
                if (bounce == 0) {
                    if (!_onPlatformVertical)
                    {
                        // This is to allow better "pushing" of objects
                        _velocity.y = Mathf.Min(0, velocity.y / Time.fixedDeltaTime);
                    }
                    else
                    {
                        _velocity.y = gravity * Time.fixedDeltaTime;
                    }
                }
                onFloorCollide();
            }
            else
            {
                FrameCollisions.above = true; //colliding with the ceilling
                onCeilingCollide();
            }
        }
    }

    void onFloorCollide()
    {
        _didAddJump = false;
        if(CCFloorCheck != null)
            CCFloorCheck(FrameCollisions.objectY);
    }
    
    void onCeilingCollide()
    {
        if(CCCeilingCheck != null)
            CCCeilingCheck(FrameCollisions.objectY);
    }
    
    void onEdgeCheck(bool[] edges)
    {
        if (edges[0] && !edges[1])
        {
            if(CCRightEdgeCheck != null)
                CCRightEdgeCheck(null);
        }
            
        else if (!edges[0] && edges[1]){
            if(CCLeftEdgeCheck != null)
                CCLeftEdgeCheck(null);
        }   
    }

    void HorizontalCollisions(ref Vector3 velocity)
    {
        _dirX = Mathf.Sign(velocity.x); 
        _rayLength = Mathf.Abs(velocity.x) + _skinWidth; 
        _didCollide = false; 
        FrameCollisions.objectX = null; 
        FrameCollisions.platformX = null; 

        for (var i = 0; i < HRayCount; i++)
        {
            // ternary operator to find ray origin point, depending on DirX
            var rayOrigin = _dirX == -1 ? _raycastOrigins.botLeft : _raycastOrigins.botRight; 

            
            rayOrigin += Vector2.up * (_hRaySpacing * i);

            _boxCollider.enabled = false;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * _dirX, _rayLength, CollisionMask); 
            _boxCollider.enabled = true;
            
            Debug.DrawRay(rayOrigin, Vector2.right * (_rayLength * _dirX), Color.red);

            if (hit.collider != null)
            {
                if(hit.collider.gameObject == gameObject) continue;
                
                if(hit.collider.gameObject.tag == "PassPlatform") continue;

                if (hit.collider as BoxCollider2D)
                {
                    velocity.x = (hit.distance - _skinWidth) * _dirX;
                    _rayLength = hit.distance;

                    _didCollide = true; 
                    FrameCollisions.objectX = hit.collider.gameObject;
                    
                    if(FrameCollisions.objectX.tag == "MovingPlatform") 
                    {
                        FrameCollisions.platformX = hit.collider.gameObject.GetComponent<ObstacleMove>();
                    }

                    _didBounceX = true;
                }
            }
        }

        if (_didCollide)
        {
            if (_dirX == -1) { //Changing the direction, left, when the player collide with any wall
                FrameCollisions.left = true;
            } else { //Changing the direction, right, when the player collide with any wall
                FrameCollisions.right = true;
            }
            onWallCollide();
        }
    }
    
    void onWallCollide() {
        
        _didAddJump = false;
        
        if (!FrameCollisions.below) //No on air
        {
            if(CCWallJump != null)
                CCWallJump(FrameCollisions.objectX);
        }

        if (FrameCollisions.left) //Moving to the left
        { 
            if(CCLeftWallCheck != null)
                CCLeftWallCheck(FrameCollisions.objectX);
        }

        if (FrameCollisions.right) //Moving to the right
        {
            if(CCRightWallCheck != null)
                CCRightWallCheck(FrameCollisions.objectX);
        }
    }
    
    void MovingPlatforms(ref Vector3 velocity) //Method to see if the object will be on a platform or not
    {
        _onPlatformVertical = false;
        var delta = 0f;
        if (FrameCollisions.platformY != null) //Player is ontop of or colliding a platform
        {
            var targetCollider = FrameCollisions.platformY.GetComponent<BoxCollider2D>();

            if (_boxCollider.bounds.min.y < targetCollider.bounds.max.y && _boxCollider.bounds.center.y > targetCollider.bounds.center.y)
            {
                delta = targetCollider.bounds.max.y - _boxCollider.bounds.min.y;
                _platformDiffs.y += delta;
            }
            _platformDiffs.y += FrameCollisions.platformY.DeltaPos.y;
            velocity.x += FrameCollisions.platformY.DeltaPos.x; //Getting the platform movement acceleration
            var sign = Mathf.Sign(velocity.x);
            velocity.x = Mathf.Abs(velocity.x);
            if ((int)_velocity.x != 0)
            {
                velocity.x = Mathf.Min(Mathf.Abs(_velocity.x * Time.fixedDeltaTime), velocity.x);
            } else {
                velocity.x = Mathf.Max(Mathf.Abs(_velocity.x * Time.fixedDeltaTime), velocity.x);
            }

            velocity.x *= sign;
            _onPlatformVertical = true; //Yes, it is!
        }
        
        if (FrameCollisions.platformX != null && !_onPlatformVertical) //Doing the same, but for horizontal movement
        {
            var targetCollider = FrameCollisions.platformX.GetComponent<BoxCollider2D>();

            if (_dirX == 1) //Right
            {
                if (_boxCollider.bounds.max.x > targetCollider.bounds.min.x)
                {
                    delta = targetCollider.bounds.min.x - _boxCollider.bounds.max.x;
                    _platformDiffs.x += delta;
                }
            }
            else if (_dirX == -1) //Left
            {
                if (_boxCollider.bounds.min.x < targetCollider.bounds.max.x)
                {
                    delta = targetCollider.bounds.max.x - _boxCollider.bounds.min.x;
                    _platformDiffs.x += delta;
                }
            }
            
            _platformDiffs.x += FrameCollisions.platformX.DeltaPos.x;
            _platformDiffs.y += FrameCollisions.platformX.DeltaPos.y;
        }
    }

    void MovingPlatformRecheck()
    {
        FrameCollisions.objectY = null;
        FrameCollisions.platformY = null;
        
        for (var i = 0; i < VRayCount; i++) //Looping with the raycast count
        {
            var rayOrigin = _raycastOrigins.botLeft;   
            rayOrigin += Vector2.right * (_vRaySpacing * i);
            var hit = Physics2D.Raycast(rayOrigin, Vector2.up * -1, 1, CollisionMask); //Me being a hit, 1 for safe

            if (hit.collider != null && hit.collider.gameObject == gameObject) continue; //Ignoring its own collider
            
            if (hit.collider as BoxCollider2D)
            {
                FrameCollisions.objectY = hit.collider.gameObject;

                if(FrameCollisions.objectY.tag == "MovingPlatform")
                {
                    FrameCollisions.platformY = hit.collider.gameObject.GetComponent<ObstacleMove>();
                }
            }
        }
    }

    public void Move(Vector3 velocity) //Main part to simulate the movement
    {
        UpdateRaycastOrigins(); //Refresh the raycast origins every move
        FrameCollisions.Reset(); //Reset the flags 
        
        _didBounceY = false;
        _didBounceX = false;
        
        _platformDiffs.x = 0f;
        _platformDiffs.y = 0f;

        MovingPlatforms(ref velocity);
        
        if (velocity.x != 0 || !UseGravity)
        {
            HorizontalCollisions(ref velocity); //Collision detection (Horizontal)
        }
        if (velocity.y != 0 || !UseGravity)
        {
            VerticalCollisions(ref velocity); //Collision detection (Vertical)
        }
        if(FrameCollisions.objectY != null && FrameCollisions.platformY != null) //Collision with a collider and it is a platform?
        {
            MovingPlatformRecheck(); //Recheck to be sure that the platform is mapped correctly
        }
        
        //Pass the total players velocity = player velocity + direction velocity + the extra velocity from the moving platform
        _rigidBody.MovePosition(_rigidBody.position + (Vector2) velocity + (Vector2) _platformDiffs); 
        
    }

    // generates the raycast points based off the bounding box of the boxCollider
    void UpdateRaycastOrigins()
    {
        _tempBounds = _boxCollider.bounds;
        _tempBounds.Expand(_skinWidth * -2);
        _raycastOrigins.botLeft.x = _tempBounds.min.x;
        _raycastOrigins.botLeft.y = _tempBounds.min.y;
        _raycastOrigins.botRight.x = _tempBounds.max.x;
        _raycastOrigins.botRight.y = _tempBounds.min.y;
        _raycastOrigins.topLeft.x = _tempBounds.min.x;
        _raycastOrigins.topLeft.y = _tempBounds.max.y;
        _raycastOrigins.topRight.x= _tempBounds.max.x;
        _raycastOrigins.topRight.y =_tempBounds.max.y;
    }

    void CalculateRaySpacing()
    {
        Bounds bounds = _boxCollider.bounds;
        bounds.Expand(_skinWidth * -2);

        if (HRayCount != 1)
        {
            HRayCount = Mathf.Clamp(HRayCount, 2, int.MaxValue);
            _hRaySpacing = bounds.size.y / (HRayCount - 1);
        }
        else
        {
            _hRaySpacing = bounds.size.y * 0.5f;
        }

        if (VRayCount != 1)
        {
            VRayCount = Mathf.Clamp(VRayCount, 2, int.MaxValue);
            _vRaySpacing = bounds.size.x / (VRayCount - 1);
        }
        else
        {
            _vRaySpacing = bounds.size.x * 0.5f;
        }
        
    }
}
