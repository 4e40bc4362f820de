using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Renderer
{
    /// <summary>
    /// Input from the four gamepads, this frame's and last frame's. The keyboard acts as
    /// controller one (index 0) on top of its pad, and counts as connected:
    /// W A S D the left stick, the arrow keys the right stick, Enter A, Backspace B, Space X,
    /// Tab Back, Escape Start.
    /// </summary>
    public static class ControlManager
    {
        private const float STICK_PRESS = 0.5f;

        private static readonly Buttons[] BUTTONS = {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.Start,
            Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.LeftTrigger, Buttons.RightTrigger,
            Buttons.LeftStick, Buttons.RightStick, Buttons.BigButton,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        private static readonly Dictionary<Keys, Buttons> KEY_BUTTONS = new Dictionary<Keys, Buttons> {
            { Keys.Enter, Buttons.A }, { Keys.Back, Buttons.B }, { Keys.Space, Buttons.X },
            { Keys.Tab, Buttons.Back }, { Keys.Escape, Buttons.Start } };

        private static GamePadState[] m_current, m_last;
        private static bool[] m_connected;
        private static KeyboardState m_keys;
        private static TouchCollection m_touches;
        private static HashSet<int> m_lastTouchIds, m_touchIds;

        public static int ActiveMenuIndex { get; set; }

        public static void Initialize()
        {
            m_current = new GamePadState[4];
            m_last = new GamePadState[4];
            m_connected = new bool[4];
            m_lastTouchIds = new HashSet<int>();
            m_touchIds = new HashSet<int>();
        }

        public static void UpdateInput(GameTime gameTime)
        {
            m_keys = Keyboard.GetState();
            for (int i = 0; i < 4; i++)
            {
                m_last[i] = m_current[i];
                GamePadState pad = GamePad.GetState((PlayerIndex)i);
                m_connected[i] = pad.IsConnected || i == 0;
                m_current[i] = i == 0 ? AddKeyboard(pad) : pad;
            }
            m_touches = TouchPanel.GetState();
            m_lastTouchIds = m_touchIds;
            m_touchIds = new HashSet<int>(m_touches.Select(t => t.Id));
        }

        private static GamePadState AddKeyboard(GamePadState pad)
        {
            List<Buttons> down = BUTTONS.Where(b => pad.IsButtonDown(b) && b != Buttons.LeftTrigger && b != Buttons.RightTrigger).ToList();
            down.AddRange(KEY_BUTTONS.Where(k => m_keys.IsKeyDown(k.Key)).Select(k => k.Value));
            Vector2 left = pad.ThumbSticks.Left + KeyStick(Keys.W, Keys.S, Keys.A, Keys.D);
            Vector2 right = pad.ThumbSticks.Right + KeyStick(Keys.Up, Keys.Down, Keys.Left, Keys.Right);
            return new GamePadState(Vector2.Clamp(left, -Vector2.One, Vector2.One), Vector2.Clamp(right, -Vector2.One, Vector2.One),
                pad.Triggers.Left, pad.Triggers.Right, down.ToArray());
        }

        private static Vector2 KeyStick(Keys up, Keys down, Keys left, Keys right)
        {
            return new Vector2((m_keys.IsKeyDown(right) ? 1 : 0) - (m_keys.IsKeyDown(left) ? 1 : 0),
                (m_keys.IsKeyDown(up) ? 1 : 0) - (m_keys.IsKeyDown(down) ? 1 : 0));
        }

        /// <summary>
        /// The index of a controller that pressed a button this frame, else -1.
        /// </summary>
        public static int DetectInput()
        {
            for (int i = 0; i < 4; i++)
            {
                if (BUTTONS.Any(b => PressedButton(i, b)))
                {
                    return i;
                }
            }
            return -1;
        }

        public static PlayerIndex GetPlayerIndex(int index)
        {
            return (PlayerIndex)index;
        }

        public static bool ControlConn(int index)
        {
            return m_connected[index];
        }

        public static bool PressedButton(int index, Buttons button)
        {
            return m_current[index].IsButtonDown(button) && !m_last[index].IsButtonDown(button);
        }

        public static bool HoldingButton(int index, Buttons button)
        {
            return m_current[index].IsButtonDown(button);
        }

        public static bool PressedStart(int index) { return PressedButton(index, Buttons.Start); }
        public static bool PressedBackButton(int index) { return PressedButton(index, Buttons.Back); }
        public static bool PressedActivate(int index) { return PressedButton(index, Buttons.A); }

        /// <summary>
        /// True on the frame a stick is pushed past half way in the given direction.
        /// </summary>
        private static bool PressedStick(Vector2 now, Vector2 before, Vector2 direction)
        {
            return Vector2.Dot(now, direction) > STICK_PRESS && Vector2.Dot(before, direction) <= STICK_PRESS;
        }

        public static bool PressedUp(int i) { return PressedStick(LeftStick(i), m_last[i].ThumbSticks.Left, Vector2.UnitY) || PressedButton(i, Buttons.DPadUp); }
        public static bool PressedDown(int i) { return PressedStick(LeftStick(i), m_last[i].ThumbSticks.Left, -Vector2.UnitY) || PressedButton(i, Buttons.DPadDown); }
        public static bool PressedLeft(int i) { return PressedStick(LeftStick(i), m_last[i].ThumbSticks.Left, -Vector2.UnitX) || PressedButton(i, Buttons.DPadLeft); }
        public static bool PressedRight(int i) { return PressedStick(LeftStick(i), m_last[i].ThumbSticks.Left, Vector2.UnitX) || PressedButton(i, Buttons.DPadRight); }

        public static bool PressedUpRightStick(int i) { return PressedStick(RightStick(i), m_last[i].ThumbSticks.Right, Vector2.UnitY); }
        public static bool PressedDownRightStick(int i) { return PressedStick(RightStick(i), m_last[i].ThumbSticks.Right, -Vector2.UnitY); }
        public static bool PressedLeftRightStick(int i) { return PressedStick(RightStick(i), m_last[i].ThumbSticks.Right, -Vector2.UnitX); }
        public static bool PressedRightRightStick(int i) { return PressedStick(RightStick(i), m_last[i].ThumbSticks.Right, Vector2.UnitX); }

        /// <summary>
        /// As XNA gives it: up is +Y.
        /// </summary>
        public static Vector2 LeftStick(int index)
        {
            return m_current[index].ThumbSticks.Left;
        }

        public static Vector2 RightStick(int index)
        {
            return m_current[index].ThumbSticks.Right;
        }

        /// <summary>
        /// How far left the left stick or D-pad is held, 0 to 1.
        /// </summary>
        public static float HoldingLeft(int index)
        {
            return HoldingButton(index, Buttons.DPadLeft) ? 1 : MathHelper.Max(0, -LeftStick(index).X);
        }

        public static float HoldingRight(int index)
        {
            return HoldingButton(index, Buttons.DPadRight) ? 1 : MathHelper.Max(0, LeftStick(index).X);
        }

        public static bool KeyHeld(Keys key)
        {
            return m_keys.IsKeyDown(key);
        }

        /// <summary>
        /// This frame's touches, as TouchPanel.GetState gave them in UpdateInput.
        /// </summary>
        public static TouchCollection GetTouchCollectionRaw()
        {
            return m_touches;
        }

        /// <summary>
        /// MonoGame already scales touches to TouchPanel.DisplayWidth x DisplayHeight, which it
        /// keeps at the back buffer's size, so a touch point is a back-buffer pixel as it comes.
        /// </summary>
        public static Vector2 ConvertTouchPoint(Vector2 point)
        {
            return point;
        }

        /// <summary>
        /// True on the first frame the touch id is down.
        /// </summary>
        public static bool IsNewPress(int touchId)
        {
            return m_touchIds.Contains(touchId) && !m_lastTouchIds.Contains(touchId);
        }

        public static bool TappedRect(Rectangle r)
        {
            return m_touches.Any(t => IsNewPress(t.Id) && r.Contains(ConvertTouchPoint(t.Position)));
        }
    }
}
