/*
 * Draws an on-screen joystick from the static StartPos and CurrentPos screen positions, which
 * other code writes. The Start image marks where the touch began and End follows the finger.
 * Screen positions become fractions of the screen, clamped to 66% of the width and 80% of the
 * height, then scaled to this RectTransform's size. When the finger is 30 pixels or more from the
 * start, End is pinned on a 40-unit circle in the finger's direction. With a joystick connected,
 * both images are made fully transparent.
 */
using Rewired;
using UnityEngine;

public class JoyPadTracking : MonoBehaviour
{
    public static Vector2 StartPos;
    public static Vector2 CurrentPos;

    private GameObject _start;
    private GameObject _end;

    private RectTransform _startRect;
    private RectTransform _endRect;

    private RectTransform _rect;
    private Vector2 _percPos;
    private float _angle;
    private float _dist;

    private Player _rePlayer;

    void Awake()
    {
        _start = gameObject.transform.Find ("Start").gameObject;
        _end = gameObject.transform.Find ("End").gameObject;

        _startRect = _start.GetComponent<RectTransform> ();
        _endRect = _end.GetComponent<RectTransform> ();
        _rect = gameObject.GetComponent<RectTransform> ();

        StartPos = Vector2.zero;
        CurrentPos = Vector2.zero;
        _percPos = Vector2.zero;

        _rePlayer = ReInput.players.GetPlayer (0);
    }

    void Start()
    {
        if (ReInput.controllers.joystickCount > 0)
        {
            gameObject.transform.Find ("Start").GetComponent<UnityEngine.UI.Image> ().color = new Color (0f, 0f, 0f, 0f);
            gameObject.transform.Find ("End").GetComponent<UnityEngine.UI.Image> ().color = new Color (0f, 0f, 0f, 0f);
        }
    }

    void Update()
    {
        // Runs only while a touch is recorded and it began in the left 66% of the screen. On a
        // 1920×1080 screen with a 1000×600 rect, StartPos (320, 540) maps to (166.7, 300).
        if (CurrentPos != Vector2.zero && StartPos.x / Screen.width < 0.66f)
        {
            _percPos.x = Mathf.Min (0.66f, StartPos.x / Screen.width) * _rect.rect.width;
            _percPos.y = Mathf.Min (0.8f, StartPos.y / Screen.height) * _rect.rect.height;
            _startRect.anchoredPosition = _percPos;

            _percPos.x = Mathf.Min (0.66f, CurrentPos.x / Screen.width) * _rect.rect.width;
            _percPos.y = Mathf.Min (0.8f, CurrentPos.y / Screen.height) * _rect.rect.height;

            // The 30 threshold is in screen pixels, while the 40 radius below is in rect units.
            _dist = Vector2.Distance (StartPos, CurrentPos);
            if (_dist >= 30)
            {
                _angle = Mathf.Atan2 (_percPos.y - _startRect.anchoredPosition.y, _percPos.x - _startRect.anchoredPosition.x);
                _percPos.x = _startRect.anchoredPosition.x + Mathf.Cos (_angle) * 40;
                _percPos.y = _startRect.anchoredPosition.y + Mathf.Sin (_angle) * 40;
            }

            _endRect.anchoredPosition = _percPos;
        }
    }
}
