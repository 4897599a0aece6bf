/*
 * Moves and zooms an orthographic camera that follows TargetObject, or follows arrow-key input
 * when no target is set. Update refreshes the cached Rigidbody2D, CharControl and
 * CollisionControl2D lookups whenever the target changes, applies random shake and steps an
 * ease-in-out zoom. FixedUpdate then eases the camera toward the target and publishes each step's
 * vector as ParallaxX and ParallaxY. ShakeCamera and ZoomCamera only set timers that Update
 * consumes, and Start must fetch _camera before ZoomCamera reads it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraTarget : MonoBehaviour
{
    public float OrthographicSize = 8f;
    public Vector3 TargetOffset = new Vector3();
    private Rigidbody2D _rigidBody = null;
    private CharControl _charControl = null;
    private CollisionControl2D _collision2D = null;
    public float XInterp = 0.75f;
    public float YInterp = 5.0f;
    /// <summary>
    /// Scales the target's walk speed in playerOffset; at -1 the result is added as the negated
    /// speed to the follow vector before interpolation.
    /// </summary>
    public float VelFactor = -1.0f;
    public GameObject TargetObject;
    public float ParallaxX;
    public float ParallaxY;
    private Camera _camera;

    void Awake()
    {
        // _prevPos is the camera position after the last FixedUpdate move, and the follow vector
        // is measured from it rather than from the live transform.
        _currentPos = this.gameObject.transform.position;
        _prevPos = this.gameObject.transform.position;
        _manualPos = this.gameObject.transform.position;
        LeanTween.init(4096);

        _shake.x = 0.1f;
        _shake.y = 0.1f;
        _shakeTime = 0;
        _shakeDuration = 0;

        ParallaxX = 0;
        ParallaxY = 0;
    }

    void Start()
    {
        _camera = gameObject.GetComponent<Camera>();

        ShakeCamera(0.3f, 0.3f, 0.5f);

        // Setting the size first makes ZoomCamera's start and end equal, so the one-second zoom
        // changes nothing but still holds FixedUpdate in its 10% follow mode.
        gameObject.GetComponent<Camera>().orthographicSize = OrthographicSize;
        ZoomCamera(OrthographicSize, 1);

        // When CanvasUI is absent _hitFlash stays null and FlashRed does nothing.
        _hitFlash = GameObject.Find("CanvasUI")?.transform.Find("HitFlash").gameObject;

    }

    public void ShakeCamera(float x, float y, float time)
    {
        _shake.x = x;
        _shake.y = y;
        // Restarting the timer means a new call replaces any shake still running.
        _shakeTime = 0;
        _shakeDuration = time;
    }

    public void ZoomCamera(float x, float time, GameObject newTarget = null)
    {
        // Starting from the current size lets a zoom that interrupts another continue without a
        // jump.
        _prevZoom = _camera.orthographicSize;
        _targetZoom = x;
        _zoomTime = 0;
        _zoomDuration = time;

        if (newTarget != null)
        {
            TargetObject = newTarget;
        }
    }

    void Update()
    {

        if (TargetObject != null)
        {
            // Comparing gameObject detects a retarget, so components are fetched again only after
            // TargetObject changes.
            if(_rigidBody == null || _rigidBody.gameObject != TargetObject)
            {
                _rigidBody = TargetObject.GetComponent<Rigidbody2D>();
            }

            if (_charControl == null || _charControl.gameObject != TargetObject)
            {
                _charControl = TargetObject.GetComponent<CharControl>();
            }

            if (_collision2D == null || _collision2D.gameObject != TargetObject)
            {
                _collision2D = TargetObject.GetComponent<CollisionControl2D>();
            }
        }
        

        if (_shakeTime < _shakeDuration)
        {
            _shakeTime += Time.deltaTime;
            _randShake.x = Random.Range(-_shake.x, _shake.x);
            _randShake.y = Random.Range(-_shake.y, _shake.y);
            // The offset stays in the transform, and the next FixedUpdate takes _prevPos from the
            // shaken position.
            this.gameObject.transform.Translate(_randShake.x, _randShake.y, 0f);
        }


        if (_zoomTime < _zoomDuration) //zooming
        {
            // easeInOutQuad
            _zoomTime += Time.deltaTime;
            float t = _zoomTime;
            float b = _prevZoom;
            float c = _targetZoom - _prevZoom;
            float d = _zoomDuration;
            float zoomAmt = 0f;

            // t is normalised to 0..2; e.g. zooming 8 to 4 over 1s gives 7.5 at 0.25s (first half)
            // and 4.5 at 0.75s (second half, after --t).
            if ((t /= d / 2) < 1)
                zoomAmt = ((c / 2) * (t * t)) + b;
            else
                zoomAmt = (-c / 2) * (((--t) * (t - 2)) - 1) + b;

            _camera.orthographicSize = zoomAmt;
        }
    }

    void FixedUpdate()
    {
        if (TargetObject != null) //follow player+
        {
            Vector3 translateVector;

            // The body's physics position is preferred, falling back to the transform when there
            // is no Rigidbody2D.
            if (_rigidBody != null)
                translateVector = _prevPos - (Vector3)_rigidBody.position - TargetOffset;
            else
                translateVector = _prevPos - TargetObject.transform.position - TargetOffset;

            // Once zooming ends the gap shrinks per step by rate times fixedDeltaTime, e.g. gap 2,
            // XInterp 0.75, step 0.02 moves 0.03.
            if (_zoomTime >= _zoomDuration)
            {
                translateVector += playerOffset();
                translateVector.x *= XInterp * Time.fixedDeltaTime;
                translateVector.y *= YInterp * Time.fixedDeltaTime;
            }
            else
            {
                translateVector.x *= 0.1f;
                translateVector.y *= 0.1f;
            }


            // The vector is camera minus target, so it is negated to move toward the target.
            this.gameObject.transform.Translate(-translateVector.x, -translateVector.y, 0f);
            _prevPos = this.gameObject.transform.position;

            // Parallax receives the camera-minus-target sign, the opposite of the applied move.
            ParallaxX = translateVector.x;
            ParallaxY = translateVector.y;
        }
        else //manual move
        {
            // Each held arrow moves the manual point 0.33 units per physics step.
            if (Input.GetKey(KeyCode.LeftArrow))
                _manualPos.x -= 0.33f;
            if (Input.GetKey(KeyCode.RightArrow))
                _manualPos.x += 0.33f;
            if (Input.GetKey(KeyCode.DownArrow))
                _manualPos.y -= 0.33f;
            if (Input.GetKey(KeyCode.UpArrow))
                _manualPos.y += 0.33f;

            Vector3 translateVector = _prevPos - _manualPos;

            translateVector *= Time.fixedDeltaTime;

            this.gameObject.transform.Translate(-translateVector.x, -translateVector.y, 0f);
            _prevPos = this.gameObject.transform.position;

            ParallaxX = translateVector.x;
            ParallaxY = translateVector.y;
        }

    }

    private Vector3 playerOffset()
    {

        Vector3 offset = Vector3.zero;

        if (_charControl != null)
        {
            // Only the X offset uses walk speed; without CharControl there is no offset.
            offset.x += _charControl.getWalkSpeed() * VelFactor;
            return offset;
        }

        return Vector3.zero;
    }

    public void ResetCamera(Vector3 newPos)
    {
        ZoomCamera(OrthographicSize, 0.8f);
    }

    private Vector3 _currentPos;
    private Vector3 _prevPos;
    private Vector3 _manualPos;
    private Vector2 _shake;
    private Vector2 _randShake;
    private float _shakeDuration;
    private float _shakeTime;
    private bool _isZooming;
    private float _prevZoom;
    private float _currentZoom;
    private float _targetZoom;
    private float _zoomDuration;
    private float _zoomTime;
    private float _tempTargetOffsetY;
    private GameObject _hitFlash;

    public void FlashRed()
    {
        if (_hitFlash != null)
        {
            _hitFlash.GetComponent<Image>().enabled = true;
            GOMacros.SetColor(_hitFlash, 256, 256, 256, 96);
            // Fades alpha to zero over one second, then disables the Image.
            LeanTween.alpha(_hitFlash.GetComponent<RectTransform>(), 0f, 1f).setOnComplete(() =>
            {
                _hitFlash.GetComponent<Image>().enabled = false;
            });
        }
    }
}
