/*
 * Turns keyboard, Rewired controller, touch and mouse input into per-frame boolean queries such as
 * KeyLeft or KeyJumpDown, plus MoveForce and JumpForce scales, for movement code to poll. Update
 * zeroes the touch vectors and fakes a full left or right drag when a controller button or
 * direction is active; otherwise, when TouchInput is on, touchInput turns touches on the left 55%
 * of the screen into a virtual joystick and vertical swipes. touchJump then maps a touch in the
 * right-hand jump zone, below the top 15%, to press, hold and release flags, and both share
 * positions with the JoyPadTracking and JumpPadTracking statics. When there are no touches,
 * refreshTouches substitutes a synthetic touch built from the mouse, so the same paths serve
 * desktop play.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Keyboard layouts keyed by PlayerNumber (1 or 2) and then by action name; any other
    /// PlayerNumber makes the keyboard queries throw KeyNotFoundException.
    /// </summary>
    private Dictionary<int, Dictionary<string, KeyCode>> _playerKeys;
    public int PlayerNumber = 1;

    public bool TouchInput = false;
    public Vector3 TouchStart;
    public Vector3 TouchMoving;
    public Vector3 TouchEnd;
    /// <summary>
    /// -1 means no active movement touch; otherwise seconds since the movement touch began.
    /// </summary>
    public float TouchTime = -1;
    /// <summary>
    /// Seconds since the last movement release; a touch only starts or ends movement once this
    /// exceeds touchOffLimit (0.06s). Starting at 1 lets the first touch through at once.
    /// </summary>
    public float TouchOffTime = 1;
    public bool TouchDidRelease; // Set to false after first actual touch
    public float TouchThreshold; // Screen.width * 0.008f, set in Start
    const float touchOffLimit = 0.06f;
    /// <summary>
    /// Pixels a release must travel up or down, with sideways travel under the same amount, to
    /// count as a swipe.
    /// </summary>
    const float touchVerticalLimit = 50;
    /// <summary>
    /// Upper bound on touch.deltaTime, which is the time since the touch's last recorded change,
    /// not the length of the whole gesture.
    /// </summary>
    const float touchSwapLimit = 0.3f;

    /// <summary>
    /// 1 without pressure input; otherwise the pressure-scaled value, capped at 1.25 wherever it is
    /// set.
    /// </summary>
    public float MoveForce = 1;
    public float JumpForce = 1;
    public float MousePressure = 1;
    float PressureMax = 6.667f;
    /// <summary>
    /// Reference pressures: a touch pressing exactly this hard yields a force of 1 in PressureProc.
    /// </summary>
    float PressureWalk = 0.8f;
    float PressureJump = 0.6f;

    bool _didRelease = false;
    bool _touchToKeyLeft = false;
    bool _touchToKeyRight = false;
    bool _touchToKeyWalk = false;
    bool _touchToKeyUp = false;
    bool _touchToKeyDown = false;
    bool _touchToKeyJumpDown = false;
    bool _touchToKeyJump = false;
    bool _touchToKeyJumpUp = false;
    bool _buttonToKeyLeft = false;
    bool _buttonToKeyRight = false;
    List<Touch> _inputTouches = new List<Touch>();
    Player _rePlayer;

    int _touchMoveID; // Used for tracking leftovers from means of touch

    private void Start()
    {
        TouchThreshold = Screen.width * 0.008f;
        initControlSets();
        // Touch handling is on unless the saved setting prefers a gamepad.
        TouchInput = !SaveManager.Instance.GetGamepad();
        _rePlayer = ReInput.players.GetPlayer(0);
        // A joystick present at start adds manual shooting at once; otherwise Update adds it on
        // the first Shoot press.
        if (ReInput.controllers.joystickCount != 0)
        {
            gameObject.AddComponent<ShootManualModifier>();
        }
    }
    
    /// <summary>
    /// Clearing the direction, walk and jump-press flags and collapsing the touch vectors onto
    /// TouchStart leaves zero drag, and TouchOffTime = 0 makes touchInput ignore new touches until
    /// touchOffLimit has passed.
    /// </summary>
    public void ReleaseInput()
    {
        // Use this to release, critical in menu
        _didRelease = true;
        _touchToKeyLeft = false;
        _touchToKeyRight = false;
        _touchToKeyJumpDown = false;

        _buttonToKeyLeft = false;
        _buttonToKeyRight = false;

        JoyPadTracking.CurrentPos = JoyPadTracking.StartPos;
        
        TouchEnd = TouchStart;
        TouchMoving = TouchStart;
        
        TouchTime = -1;
        TouchOffTime = 0;
        _touchToKeyWalk = false;
        refreshTouches();
    }

    private void initControlSets()
    {
        _playerKeys = new Dictionary<int, Dictionary<string, KeyCode>>();

        //Player Right 
        Dictionary<string, KeyCode> playerKeys1 = new Dictionary<string, KeyCode>();
        playerKeys1["up"] = KeyCode.W;
        playerKeys1["down"] = KeyCode.S;
        playerKeys1["left"] = KeyCode.A;
        playerKeys1["right"] = KeyCode.D;
        playerKeys1["fire"] = KeyCode.Period;
        playerKeys1["swapUp"] = KeyCode.RightShift;
        playerKeys1["swapDown"] = KeyCode.RightControl;
        playerKeys1["jump"] = KeyCode.Space;
        playerKeys1["slash"] = KeyCode.Comma;
        playerKeys1["dash"] = KeyCode.Slash;
        _playerKeys[1] = playerKeys1;

        //Player Left
        Dictionary<string, KeyCode> playerKeys2 = new Dictionary<string, KeyCode>();
        playerKeys2["up"] = KeyCode.UpArrow;
        playerKeys2["down"] = KeyCode.DownArrow;
        playerKeys2["left"] = KeyCode.LeftArrow;
        playerKeys2["right"] = KeyCode.RightArrow;
        playerKeys2["fire"] = KeyCode.Keypad2;
        playerKeys2["swapUp"] = KeyCode.KeypadPlus;
        playerKeys2["swapDown"] = KeyCode.KeypadEnter;
        playerKeys2["jump"] = KeyCode.Keypad0;
        playerKeys2["slash"] = KeyCode.Keypad1;
        playerKeys2["dash"] = KeyCode.Keypad3;
        _playerKeys[2] = playerKeys2;
    }

    public bool KeyUp() { return Input.GetKey(_playerKeys[PlayerNumber]["up"]); } // !hidden
    public bool KeyDown() { return Input.GetKey(_playerKeys[PlayerNumber]["down"]); } // !hidden

    /// <summary>
    /// Rewired's Walk axis gives left when negative and right when positive; the touch and
    /// on-screen button flags give the same result.
    /// </summary>
    public bool KeyLeft() { return (_touchToKeyLeft || _buttonToKeyLeft || _rePlayer.GetAxisRaw("Walk") < 0f); }
    public bool KeyRight() { return (_touchToKeyRight || _buttonToKeyRight || _rePlayer.GetAxisRaw("Walk") > 0f); } 
    /// <summary>
    /// KeyFire is true only on the press frame, while HoldFire stays true for as long as the key or
    /// button is held.
    /// </summary>
    public bool KeyFire() { return (Input.GetKeyDown(_playerKeys[PlayerNumber]["fire"]) || _rePlayer.GetButtonDown("Shoot")); }
    public bool HoldFire() { return (Input.GetKey(_playerKeys[PlayerNumber]["fire"]) || _rePlayer.GetButton("Shoot")); }
    /// <summary>
    /// Touch dragging never sets the left or right flags, so _touchToKeyWalk is how an active
    /// movement touch shows up here.
    /// </summary>
    public bool KeyWalk() { return (KeyLeft() || KeyRight() || _touchToKeyWalk); }

    public bool KeySwapUp() { return Input.GetKeyDown(_playerKeys[PlayerNumber]["swapUp"]); } // !hidden
    public bool KeySwapDown() { return Input.GetKeyDown(_playerKeys[PlayerNumber]["swapDown"]); } // !hidden

    public bool KeyJumpDown() { return (_touchToKeyJumpDown || _rePlayer.GetButtonDown("Jump") ); }
    public bool KeyJump() { return (_touchToKeyJump || _rePlayer.GetButton("Jump")); } // !hidden
    public bool KeyJumpUp() { return (_touchToKeyJumpUp || _rePlayer.GetButtonUp("Jump") ); }

    public bool KeySlash() { return Input.GetKeyDown(_playerKeys[PlayerNumber]["slash"]); } // !hidden
    public bool KeyDash() { return Input.GetKeyDown(_playerKeys[PlayerNumber]["dash"]); } // !hidden


    /// <summary>
    /// Updates only MoveForce from the pressure of touches in the movement area, leaving the
    /// joystick state alone; used for button and key driven movement.
    /// </summary>
    private void keyPressure()
    {
        refreshTouches();
        foreach (var touch in _inputTouches)
        {
            if (touch.position.x < Screen.width * 0.55f || touch.fingerId == _touchMoveID)
            {
                PressureProc(touch, out MoveForce, PressureWalk);
                MoveForce = Mathf.Min(MoveForce, 1.25f);
            }
        }
    }

    /// <summary>
    /// Meant for on-screen left/right buttons; the flags stay as given until the next call or
    /// ReleaseInput.
    /// </summary>
    public void ButtonsToKeys(bool left, bool right) { _buttonToKeyLeft = left;  _buttonToKeyRight = right; keyPressure();
    }

    private void Update()
    {

        // Controller or key input takes priority: TouchMoving.x is set one unit past
        // TouchThreshold in the pressed direction, so code reading the drag sees a full move. On a
        // 1920-pixel-wide screen the threshold is 15.36, so TouchMoving.x becomes ±16.36.
        if (_rePlayer.GetAnyButton() || KeyLeft() || KeyRight())
        {
            TouchStart = Vector3.zero;
            TouchMoving = Vector3.zero;
            TouchEnd = Vector3.zero;
            if (KeyLeft())
            {
                TouchMoving.x = -1 * (TouchThreshold + 1);
                keyPressure();
            }
            else if (KeyRight())
            {
                TouchMoving.x = TouchThreshold + 1;
                keyPressure();
            }
            else
            {
                // A button with no direction leaves no drag.
                TouchMoving.x = 0;
            }
        }
        else if (TouchInput)
        {
           touchInput();
        }

        // Jump touches are read every frame, even while a controller is in use.
        touchJump();

        if (_rePlayer.GetButtonDown("Shoot") && gameObject.GetComponent<ShootManualModifier>() ==null)
        {
            gameObject.AddComponent<ShootManualModifier>();
        }

    }

    private void touchInput()
    {
        // REFRESH THE TOUCHES
        refreshTouches();
        foreach (var touch in _inputTouches)
        {

            // Left 55% of the screen is the movement area; the claimed finger still counts after
            // sliding right, where the next branch treats it as a release.
            if (touch.position.x < Screen.width * 0.55f || touch.fingerId == _touchMoveID)
            {
                // Same pressure rule and 1.25 cap as keyPressure.
                PressureProc(touch, out MoveForce, PressureWalk);
                MoveForce = Mathf.Min(MoveForce, 1.25f);

                // Start movement
                if (TouchOffTime > touchOffLimit && touch.phase == TouchPhase.Began)
                {
                    TouchDidRelease = false;
                    TouchStart = touch.position;
                    TouchTime = 0;
                    _touchMoveID = touch.fingerId;

                    JoyPadTracking.StartPos = TouchStart;
                    JoyPadTracking.CurrentPos = TouchStart;

                }
                else if (TouchOffTime > touchOffLimit && (touch.phase == TouchPhase.Ended || TouchDidRelease || touch.position.x >= Screen.width * 0.55f))
                {
                    TouchDidRelease = true;
                    TouchEnd = touch.position;
                    TouchTime = -1;
                    TouchOffTime = 0;
                    _touchMoveID = -1;
                    

                    // Example: start (100,100), end (110,180) gives dy = 80 > 50 and dx = 10 < 50,
                    // so it is an up swipe if touch.deltaTime is under 0.3s.
                    if (TouchEnd.y - TouchStart.y > touchVerticalLimit && Mathf.Abs(TouchEnd.x - TouchStart.x) < touchVerticalLimit && touch.deltaTime < touchSwapLimit)
                    {
                         _touchToKeyUp = true;
                        _touchToKeyDown = false;
                    }
                    else if (TouchEnd.y - TouchStart.y < -touchVerticalLimit && Mathf.Abs(TouchEnd.x - TouchStart.x) < touchVerticalLimit && touch.deltaTime < touchSwapLimit)
                    {
                        _touchToKeyDown = true;
                        _touchToKeyUp = false;
                    }
                    else
                    {
                        _touchToKeyDown = false;
                        _touchToKeyUp = false;
                    }
                    JoyPadTracking.CurrentPos = TouchStart;
                }
                else if (!TouchDidRelease)
                {
                    // While held, the drag position follows the finger and feeds the on-screen
                    // joystick.
                    TouchMoving = touch.position;
                    JoyPadTracking.CurrentPos = TouchMoving;
                }
                else
                {
                    _touchToKeyDown = false;
                    _touchToKeyUp = false;
                }
            }
        }

        // TouchTime counts while movement is active and TouchOffTime only while idle, so the
        // cool-down measures time since release.
        if (TouchTime > -1)
        {
            TouchTime += Time.deltaTime;
            _touchToKeyWalk = true;
        }
        else
        {
            _touchToKeyWalk = false;
            if (TouchOffTime > -1)
            {
                TouchOffTime += Time.deltaTime;
            }
        }
    }

    private void touchJump()
    {
        refreshTouches();
        bool foundJump = false;
        foreach (var touch in _inputTouches)
        {
            // Did jump
            if (touch.position.x >= Screen.width * 0.66f && touch.position.y <= Screen.height * 0.85f && !foundJump)
            {
                foundJump = true;
                PressureProc(touch, out JumpForce, PressureJump);
                // Jump strength follows pressure like movement but is capped lower, at 1.15.
                JumpForce = Mathf.Min(JumpForce, 1.15f);
                // Began gives a one-frame JumpDown, Moved or Stationary a held Jump, and Ended or
                // Canceled a one-frame JumpUp, matching Rewired's GetButtonDown, GetButton and
                // GetButtonUp.
                if (touch.phase == TouchPhase.Began)
                {
                    _touchToKeyJumpDown = true;
                    _touchToKeyJump = false;
                    _touchToKeyJumpUp = false;
                    JumpPadTracking.DidJumpStart = true;
                }
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    _touchToKeyJumpDown = false;
                    _touchToKeyJump = true;
                    _touchToKeyJumpUp = false;
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    _touchToKeyJumpDown = false;
                    _touchToKeyJump = false;
                    _touchToKeyJumpUp = true;
                    JumpPadTracking.DidJumpEnd = true;
                }
                JumpPadTracking.CurrentPos = touch.position;
            }

        }
        // With no touch in the zone every jump flag drops, so none stays latched.
        if (!foundJump)
        {
            _touchToKeyJumpDown = false;
            _touchToKeyJump = false;
            _touchToKeyJumpUp = false;
        }
    }

    void LateUpdate()
    {
        
    }

    private void refreshTouches()
    {
        // Rebuilt on each call from Input.touches; a mouse touch is added only when there are no
        // real touches and the mouse is not idle, which mouseToTouch reports as Canceled.
        _inputTouches.Clear();
        _inputTouches.AddRange(Input.touches);
        if (_inputTouches.Count == 0)
        {
           var inputTouch = mouseToTouch();
            if ( inputTouch.phase != TouchPhase.Canceled)
                _inputTouches.Add(inputTouch);
            
        }
    }

    // Calculate how hard we touch (if allowed), anything but success results in max output
    private void PressureProc(Touch touch, out float output, float mean)
    {
        // Pressure is rounded up to a tenth, divided by the reference mean and mapped to 0.5 + 0.5
        // × ratio, floored at 0.66. With PressureWalk 0.8 and pressure 0.43: ceil(4.3) = 5 gives
        // 0.5, divided by 0.8 is 0.625, so the output is 0.8125; zero pressure gives 0.66.
        if (SaveManager.Instance.TouchPressure)
        {
            // Maintain some precision
            var pressure = touch.pressure*10f;
            pressure = Mathf.Ceil(pressure);
            pressure /= 10f;
            pressure /= mean;
            
            var outputProc = (0.5f + (.5f*pressure));
            output = Mathf.Max(outputProc, 0.66f);
        }
        else
        {
            output = 1f;
        }
    }

    private Touch mouseToTouch()
    {
        var touch = new Touch();
        touch.position = Input.mousePosition;
        // fingerId 0 lets a mouse drag be claimed as the movement finger, like a real touch.
        touch.fingerId = 0;
        touch.phase = TouchPhase.Canceled;
        touch.pressure = MousePressure;
        // Down is checked first because GetMouseButton is also true on the press frame.
        if (Input.GetMouseButtonDown(0))
        {
            touch.phase = TouchPhase.Began;
        }
        else if (Input.GetMouseButton(0))
        {
            touch.phase = TouchPhase.Moved;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            touch.phase = TouchPhase.Ended;
        }

        return touch;
    }
}
