/*
 * Eases the main camera's orthographic size and its CameraTarget offset when a player enters or
 * leaves this object's area. A coroutine checks for a player every quarter second while the
 * object's renderer is visible or absent. Entry loads the enter zoom and offset as targets, and
 * exit loads the exit ones. Update then drives the zoom along an ease-in-out curve over one second
 * and smooths the offset toward its target, snapping it there when the zoom ends. Entry and exit
 * clear each other's flag, so they alternate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RoomState = RoomManager.RoomState;
public class RoomZoomControl : MonoBehaviour
{

    public float EnterZoom = 8f;
    public float ExitZoom = 8f;
    public Vector3 EnterOffset = new Vector3();
    public Vector3 ExitOffset = new Vector3();

    private GameObject   _camera        = null;
    private bool         _didEnter      = false;
    private bool         _didExit       = false;
    private bool         _hasPlayer     = false;
    /// <summary>
    /// True while a transition runs; Update clears it once _zoomTime has elapsed.
    /// </summary>
    private bool         _willUpdate    = false;
    /// <summary>
    /// Offset at the start of a transition, then the smoothed current offset written to the camera
    /// each frame.
    /// </summary>
    private Vector3      _prevOffset    = new Vector3();
    private float        _currentTime   = 0f;
    private float        _prevZoom      = 0f;
    private float        _targetZoom    = 0f;
    /// <summary>
    /// SmoothDamp velocity per axis, carried between frames and never reset between transitions.
    /// </summary>
    private float        _offsetInterpX = 0f;
    private float        _offsetInterpY = 0f;
    /// <summary>
    /// Transition length in seconds, shared by the zoom curve and the offset smoothing.
    /// </summary>
    private float        _zoomTime      = 1f;
    private CameraTarget _camTarget     = null;
    private Camera       _camComponent  = null;
    private float        _newOffX       = 0f;
    private float        _newOffY       = 0f;

    private void Awake()
    {
    }
    // Use this for initialization
    private void Start()
    {
        _didEnter = false;
        _didExit = false;
        _hasPlayer = false;
        // Start needs an object named "Main Camera" with a Camera component.
        _camera = GameObject.Find("Main Camera");
        _camComponent = _camera.GetComponent<Camera>();
        StartCoroutine(searchLoop());
    }

    IEnumerator searchLoop()
    {
        while (gameObject != null)
        {
            if (gameObject.GetComponent<Renderer>() == null || gameObject.GetComponent<Renderer>().isVisible) // removing jankyness with the zoom resizing
            {
                searchPlayer();
            }

            yield return new WaitForSeconds(0.25f);
        }
    }

    private void searchPlayer()
    {
        float scaleX, scaleY;
        Vector2 size = new Vector2();
        //see if the object has a sprite renderer or a box collider
        if (gameObject.GetComponent<SpriteRenderer>() != null)
        {
            // Sprite rooms use 60% of the local scale as their area: scale 10x6 gives 6x3.6,
            // halved below to 3x1.8 extents.
            scaleX = .6f;
            scaleY = .6f;

            size.x = (gameObject.transform.localScale.x * scaleX);
            size.y = (gameObject.transform.localScale.y * scaleY);
        }
        else
            size = gameObject.GetComponent<BoxCollider2D>().size;
        size /= 2f;

        
        Collider2D player = Physics2D.OverlapArea(
            new Vector2 (gameObject.transform.position.x - size.x, gameObject.transform.position.y - size.y),
            new Vector2 (gameObject.transform.position.x + size.x, gameObject.transform.position.y + size.y), 
            1 << LayerMask.NameToLayer ("Players"));
        if (!_hasPlayer && player != null) 
        {
            doEnter ();
            _hasPlayer = true;
        }
        else if (_hasPlayer && player == null) 
        {
            doExit ();
            _hasPlayer = false;
        }
    }

    private void doEnter()
    {
        // Repeated entries are ignored until an exit clears _didEnter, so each new entry restarts
        // the transition from the current zoom.
        if (!_didEnter) 
        {
            _willUpdate = true;
            _currentTime = 0f;
            _targetZoom = EnterZoom;
            _prevZoom = _camComponent.orthographicSize;
            _didExit = false;

            _camTarget = _camera.GetComponent<CameraTarget> ();
            // Offset smoothing starts from wherever the camera offset is now, including partway
            // through a previous transition.
            _prevOffset = _camTarget.TargetOffset;

            _newOffX = EnterOffset.x;
            _newOffY = EnterOffset.y;
        }
        _didEnter = true;
    }

    private void doExit()
    {
        if (!_didExit) 
        {
            _willUpdate  = true;
            _currentTime = 0f;
            _targetZoom  = ExitZoom;
            _prevZoom    = _camComponent.orthographicSize;
            _didEnter    = false;

            _camTarget = _camera.GetComponent<CameraTarget>();
            _prevOffset = _camTarget.TargetOffset;


            _newOffX     = ExitOffset.x;
            _newOffY     = ExitOffset.y;
        }
        _didExit = true;
    }

    private void Update()
    {
        // The time check comes before the increment, so the curve runs until _currentTime passes
        // _zoomTime.
        if (_willUpdate && _currentTime <= _zoomTime) 
        {
            _currentTime    += Time.deltaTime;
            float t          = _currentTime;
            float duration   = _zoomTime;
            float change     = _targetZoom - _prevZoom;
            float start      = _prevZoom;
            float zoom       = 0f;
            // t runs from 0 to 2 over the duration: the first half eases in quadratically and the
            // second eases out. From 8 to 12 over one second, 0.25 s gives 8.5, 0.5 s gives 10 and
            // 1 s gives 12.
            t               /= duration / 2f;
            if (t < 1) 
            {
                zoom = change / 2 * t * t + start;
            } 
            else 
            {
                t = t - 1;
                zoom = -change / 2 * ((t) * (t - 2) - 1) + start;
            }
            _camComponent.orthographicSize = zoom;
        } 
        else 
        {
            // the zoom is over: the offset takes the place that its smoothing was heading for
            if (_camTarget != null)
                _camTarget.TargetOffset = new Vector3(_newOffX, _newOffY, _prevOffset.z);
            // Clearing the target stops the smoothing below, so idle frames change nothing.
            _camTarget    = null;
            _willUpdate   = false;
        }

        // Runs only while a transition is in progress.
        if (_camTarget != null) 
        {
            _prevOffset.x = Mathf.SmoothDamp (_prevOffset.x, _newOffX, ref _offsetInterpX, _zoomTime);
            _prevOffset.y = Mathf.SmoothDamp (_prevOffset.y, _newOffY, ref _offsetInterpY, _zoomTime);
            _camTarget.TargetOffset = _prevOffset;
        }
    }
}
