/*
 * Moves the jump button to the touch at CurrentPos and plays a short shrink pulse when
 * DidJumpStart is raised. The canvas width is derived from the CanvasScaler reference height
 * divided by the screen aspect ratio, so positions follow the scaled canvas, not raw pixels.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class JumpPadTracking : MonoBehaviour
{
    public static Vector2 CurrentPos;
    public static bool DidJumpStart;
    public static bool DidJumpEnd;

    private float _screenAR;
    private float _width;

    private GameObject _button;
    private RectTransform _rect;
    private Vector2 _percPos;
    private CanvasScaler _canvas;

    private Player _rePlayer;

    void Awake()
    {
        _rect = gameObject.GetComponent<RectTransform> ();
        _canvas = _rect.parent.gameObject.GetComponent<CanvasScaler> ();

        CurrentPos = Vector2.zero;
        _percPos = Vector2.zero;

        DidJumpStart = false;
        DidJumpEnd = false;

        _rePlayer = ReInput.players.GetPlayer (0);
    }

    void Start()
    {
        if (ReInput.controllers.joystickCount > 0)
        {
            gameObject.transform.Find ("Image").GetComponent<UnityEngine.UI.Image> ().color = new Color (0f, 0f, 0f, 0f);
            gameObject.transform.Find ("Image2").GetComponent<UnityEngine.UI.Image> ().color = new Color (0f, 0f, 0f, 0f);
        }
    }

    void Update()
    {
        if (CurrentPos != Vector2.zero)
        {
            _screenAR = (float) Screen.height / (float) Screen.width;
            _width = _canvas.referenceResolution.y / _screenAR;

            // The x offset is negative, measured leftward from the right edge. On a 1920×1080
            // screen with a reference height of 1080, the width is 1920, and a touch at x = 1440
            // gives -(1920 - 1440) = -480.
            _percPos.x = -1 * (_width - ( CurrentPos.x / (Screen.width) * _width ) );
            _percPos.y = CurrentPos.y / (Screen.height) * _canvas.referenceResolution.y;
            _rect.anchoredPosition = _percPos;
        }

        // The flag is consumed once. The button scales to 0.7 over 0.2 seconds, then to 0.6 after
        // a 0.2-second delay.
        if (DidJumpStart)
        {
            DidJumpStart = false;
            LeanTween.scale (_rect, new Vector3(0.7f, 0.7f, 0.7f), 0.2f);
            LeanTween.scale (_rect, new Vector3(0.6f, 0.6f, 0.6f), 0.2f).setDelay (0.2f);
        }

        if (DidJumpEnd)
        {
            // DidJumpEnd is only reset here; nothing else reacts to it.
            DidJumpEnd = false;
        }
    }
}
