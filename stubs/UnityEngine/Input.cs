/*
 * Stand-ins for Unity's device side. Input has no device: no key, button or touch is ever down
 * and the mouse rests at the origin. Screen is landscape 1920x1080 unless the settings
 * UNITY_SCREEN_WIDTH and UNITY_SCREEN_HEIGHT give another size; SetResolution changes it.
 * Handheld.PlayFullScreenMovie returns at once: no movie is played; Handheld.Vibrate is only logged.
 */
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32, Comma = 44, Period = 46, Slash = 47, A = 97, D = 100, S = 115, W = 119,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightShift = 303, RightControl = 305
    }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    public static partial class Input
    {
        public static Touch[] touches { get { return new Touch[0]; } }

        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static bool GetKey(KeyCode key) { return false; }

        public static bool GetKeyDown(KeyCode key) { return false; }

        public static bool GetMouseButton(int button) { return false; }

        public static bool GetMouseButtonDown(int button) { return false; }

        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = Setting("UNITY_SCREEN_WIDTH", 1920);
        public static int height { get; private set; } = Setting("UNITY_SCREEN_HEIGHT", 1080);
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        static int Setting(string name, int fallback)
        {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) && value > 0 ? value : fallback;
        }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public static partial class Handheld
    {
        /// <summary>There is no screen to play on: the movie is logged and the call returns at once.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie " + path);
            return true;
        }

        /// <summary>There is no device to shake: the vibration is logged.</summary>
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }
}
