/*
 * Stand-in for Rewired, the input manager. There are no joysticks: ReInput.players hands out one
 * Player per number, whose buttons and axes a host or a test sets through SetButton and SetAxis.
 * Set between frames, a button reads as just pressed or just released during the next frame.
 * Its UI input module moves the UI's selection with them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
    }

    public sealed class PlayerHelper
    {
        readonly Dictionary<int, Player> m_Players = new Dictionary<int, Player>();

        public Player GetPlayer(int playerId)
        {
            Player player;
            if (!m_Players.TryGetValue(playerId, out player))
            {
                player = new Player();
                m_Players[playerId] = player;
            }
            return player;
        }
    }

    public sealed class ControllerHelper
    {
        public int joystickCount { get { return 0; } }
    }

    public class Player
    {
        class Button
        {
            public bool down;
            public int changedFrame = -1;
        }

        readonly Dictionary<string, Button> m_Buttons = new Dictionary<string, Button>();
        readonly Dictionary<string, float> m_Axes = new Dictionary<string, float>();

        internal Player()
        {
        }

        /// <summary>Presses or releases the button of an action, as a device would (not Rewired's API).</summary>
        public void SetButton(string actionName, bool down)
        {
            Button b;
            if (!m_Buttons.TryGetValue(actionName, out b))
            {
                b = new Button();
                m_Buttons[actionName] = b;
            }
            if (b.down == down) return;
            b.down = down;
            b.changedFrame = Time.frameCount + 1;
        }

        /// <summary>Sets the value, -1 to 1, of the axis of an action (not Rewired's API).</summary>
        public void SetAxis(string actionName, float value)
        {
            m_Axes[actionName] = Mathf.Clamp(value, -1f, 1f);
        }

        public bool GetButton(string actionName)
        {
            Button b;
            return m_Buttons.TryGetValue(actionName, out b) && b.down;
        }

        public bool GetButtonDown(string actionName)
        {
            Button b;
            return m_Buttons.TryGetValue(actionName, out b) && b.down && b.changedFrame == Time.frameCount;
        }

        public bool GetButtonUp(string actionName)
        {
            Button b;
            return m_Buttons.TryGetValue(actionName, out b) && !b.down && b.changedFrame == Time.frameCount;
        }

        public float GetAxis(string actionName)
        {
            float v;
            return m_Axes.TryGetValue(actionName, out v) ? v : 0f;
        }

        public float GetAxisRaw(string actionName)
        {
            return GetAxis(actionName);
        }

        public bool GetAnyButton()
        {
            foreach (var b in m_Buttons.Values)
                if (b.down) return true;
            return false;
        }

        public bool GetAnyButtonDown()
        {
            foreach (var b in m_Buttons.Values)
                if (b.down && b.changedFrame == Time.frameCount) return true;
            return false;
        }
    }
}

namespace Rewired.Integration.UnityUI
{
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>The UI input module: each frame it reads player 0's UIHorizontal and UIVertical axes and
    /// moves the event system's selection along the selected element's navigation, once when an axis
    /// is pushed and then inputActionsPerSecond times a second while it is held; UISubmit presses
    /// the selected button.</summary>
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        public float inputActionsPerSecond = 10f;

        float m_NextMove;

        void Update()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.currentSelectedGameObject == null) return;
            GameObject selected = system.currentSelectedGameObject;
            Player player = ReInput.players.GetPlayer(0);
            if (player.GetButtonDown("UISubmit"))
            {
                Button button = selected.GetComponent<Button>();
                if (button != null && button.interactable && button.isActiveAndEnabled) button.onClick.Invoke();
                return;
            }
            float h = player.GetAxisRaw("UIHorizontal");
            float v = player.GetAxisRaw("UIVertical");
            if (Mathf.Abs(h) < 0.5f && Mathf.Abs(v) < 0.5f)
            {
                m_NextMove = 0f;
                return;
            }
            Selectable current = selected.GetComponent<Selectable>();
            if (Time.unscaledTime < m_NextMove || current == null) return;
            m_NextMove = Time.unscaledTime + 1f / inputActionsPerSecond;
            Selectable next = Mathf.Abs(h) > Mathf.Abs(v)
                ? (h > 0f ? current.FindSelectableOnRight() : current.FindSelectableOnLeft())
                : (v > 0f ? current.FindSelectableOnUp() : current.FindSelectableOnDown());
            if (next != null) system.SetSelectedGameObject(next.gameObject);
        }
    }
}
