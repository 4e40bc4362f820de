/*
 * Splits one controller between two players and maps touch input onto each player's half of the
 * window. SetControl stores a side and a controller index in static fields that every other method
 * reads, so it must be called before any query. Until then the defaults pick the right side of
 * controller 0. A left-side player uses X, Y, the left shoulder and trigger, the D-pad and the
 * left stick, and a right-side player uses the A, B, right shoulder and trigger buttons and the
 * right stick. Touch queries map raw touches into this player's sub-screen and rescale them to
 * full scene coordinates. TappedRect does the reverse mapping before asking ControlManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.GamerServices;
using Renderer;

namespace Screens
{
    public class GameControls
    {
        /// <summary>
        /// Chooses which half of the controller and which sub-screen all methods use; false, the
        /// default, means the right side.
        /// </summary>
        static bool m_bIsLeft;
        /// <summary>
        /// Index handed to every ControlManager button and stick query.
        /// </summary>
        static int m_controllerIndex;

        public static void SetControl(bool isLeft, int controllerIndex)
        {
            m_bIsLeft = isLeft;
            m_controllerIndex = controllerIndex;
        }

        public static bool IsLeft()
        {
            return m_bIsLeft;
        }

        /// <summary>
        /// True on the frame any of the four activate buttons for this side is newly pressed;
        /// HoldingActivate below tests the same four buttons for being held.
        /// </summary>
        public static bool PressActivate()
        {
            if (m_bIsLeft)
            {
                return ControlManager.PressedButton(m_controllerIndex, Buttons.X) || ControlManager.PressedButton(m_controllerIndex, Buttons.Y) || ControlManager.PressedButton(m_controllerIndex, Buttons.LeftShoulder) || ControlManager.PressedButton(m_controllerIndex, Buttons.LeftTrigger);
            }
            else
            {
                return ControlManager.PressedButton(m_controllerIndex, Buttons.A) || ControlManager.PressedButton(m_controllerIndex, Buttons.B) || ControlManager.PressedButton(m_controllerIndex, Buttons.RightShoulder) || ControlManager.PressedButton(m_controllerIndex, Buttons.RightTrigger);
            }
        }

        public static bool HoldingActivate()
        {
            if (m_bIsLeft)
            {
                return ControlManager.HoldingButton(m_controllerIndex, Buttons.X) || ControlManager.HoldingButton(m_controllerIndex, Buttons.Y) || ControlManager.HoldingButton(m_controllerIndex, Buttons.LeftShoulder) || ControlManager.HoldingButton(m_controllerIndex, Buttons.LeftTrigger);
            }
            else
            {
                return ControlManager.HoldingButton(m_controllerIndex, Buttons.A) || ControlManager.HoldingButton(m_controllerIndex, Buttons.B) || ControlManager.HoldingButton(m_controllerIndex, Buttons.RightShoulder) || ControlManager.HoldingButton(m_controllerIndex, Buttons.RightTrigger);
            }
        }

        /// <summary>
        /// Raw stick vector for this side, with no dead zone applied.
        /// </summary>
        public static Vector2 GetStick()
        {
            if (m_bIsLeft)
            {
                return ControlManager.LeftStick(m_controllerIndex);
            }
            else
            {
                return ControlManager.RightStick(m_controllerIndex);
            }
        }

        /// <summary>
        /// Returns a 0 to 1 strength: 1 for the arrow key or D-pad, otherwise the stick magnitude
        /// past a 0.25 dead zone. For example, stick X of -0.6 returns 0.6, and -0.2 falls through
        /// to 0.
        /// </summary>
        public static float HoldingLeft()
        {
            // The keyboard counts for either side, so it is checked before the side split.
            if (ControlManager.KeyHeld(Keys.Left))
                return 1f;

            if (m_bIsLeft)
            {
                if (ControlManager.HoldingButton(m_controllerIndex, Buttons.DPadLeft))
                    return 1f;

                Vector2 leftStick = ControlManager.LeftStick(m_controllerIndex);
                if (leftStick.X < -0.25f)
                    return -leftStick.X;
            }
            else
            {
                Vector2 rightStick = ControlManager.RightStick(m_controllerIndex);
                if (rightStick.X < -0.25f)
                    return -rightStick.X;
            }
            return 0;
        }

        /// <summary>
        /// Mirror of HoldingLeft for positive X; stick X of 0.8 returns 0.8.
        /// </summary>
        public static float HoldingRight()
        {
            if (ControlManager.KeyHeld(Keys.Right))
                return 1f;

            if (m_bIsLeft)
            {
                if (ControlManager.HoldingButton(m_controllerIndex, Buttons.DPadRight))
                    return 1f;

                Vector2 leftStick = ControlManager.LeftStick(m_controllerIndex);
                if (leftStick.X > .25f)
                    return leftStick.X;
            }
            else
            {
                Vector2 rightStick = ControlManager.RightStick(m_controllerIndex);
                if (rightStick.X > .25f)
                    return rightStick.X;
            }
            return 0;
        }

        /// <summary>
        /// The left side delegates to ControlManager's plain direction presses and the right side
        /// to its right-stick variants; the next three methods follow the same split.
        /// </summary>
        public static bool PressedUp()
        {
            if (m_bIsLeft)
            {
                return ControlManager.PressedUp(m_controllerIndex);
            }
            else
            {
                return ControlManager.PressedUpRightStick(m_controllerIndex);
            }
        }
        public static bool PressedDown()
        {
            if (m_bIsLeft)
            {
                return ControlManager.PressedDown(m_controllerIndex);
            }
            else
            {
                return ControlManager.PressedDownRightStick(m_controllerIndex);
            }
        }
        public static bool PressedLeft()
        {
            if (m_bIsLeft)
            {
                return ControlManager.PressedLeft(m_controllerIndex);
            }
            else
            {
                return ControlManager.PressedLeftRightStick(m_controllerIndex);
            }
        }
        public static bool PressedRight()
        {
            if (m_bIsLeft)
            {
                return ControlManager.PressedRight(m_controllerIndex);
            }
            else
            {
                return ControlManager.PressedRightRightStick(m_controllerIndex);
            }
        }

        /// <summary>
        /// True while any active touch, new or moving, falls inside this player's sub-screen.
        /// </summary>
        public static bool HoldingScreen()
        {
            TouchCollection raw = ControlManager.GetTouchCollectionRaw();
            for (int i = 0; i < raw.Count; i++)
            {
                if (raw[i].State == TouchLocationState.Moved || raw[i].State == TouchLocationState.Pressed)
                {
                    Vector2 pos = ControlManager.ConvertTouchPoint(raw[i].Position);
                    Vector2 grab = ConvertPointBack(pos);
                    // ConvertPointBack returns (-10000, -10000) for points outside the sub-screen,
                    // so a positive test rejects them; a point exactly on the top or left edge
                    // maps to 0 and is rejected too.
                    if (grab.X > 0 && grab.Y > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Like HoldingScreen, but only a touch in the Pressed state whose id ControlManager
        /// reports as a new press counts, so one finger yields one tap.
        /// </summary>
        public static bool TappedScreen()
        {
            TouchCollection raw = ControlManager.GetTouchCollectionRaw();
            for (int i = 0; i < raw.Count; i++)
            {
                if (raw[i].State == TouchLocationState.Pressed)
                {
                    Vector2 pos = ControlManager.ConvertTouchPoint(raw[i].Position);
                    Vector2 grab = ConvertPointBack( pos);
                    if (grab.X > 0 && grab.Y > 0)
                    {
                        if (ControlManager.IsNewPress(raw[i].Id))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private static Rectangle GetSubScreenRect()
        {
           // Sub-screen index 0 is the left player and 1 is the right one.
           return MultiTaskWindows1.Game1.GetSubScreenDestRect(m_bIsLeft ? 0 : 1);
        }

        /// <summary>
        /// Maps a scene-space point into window space: scale it, then offset by the sub-screen's
        /// top-left corner.
        /// </summary>
        private static Vector2 ConvertPoint(Vector2 v)
        {
            Rectangle dest = GetSubScreenRect();
            return new Vector2(dest.X, dest.Y) + ConvertSize(v);
        }

        /// <summary>
        /// Scales by the sub-screen size over the scene size. With a sub-screen 640 wide and a
        /// scene 1280 wide, X 200 becomes 100; float screenDim keeps the division from truncating.
        /// </summary>
        private static Vector2 ConvertSize(Vector2 v)
        {
            Rectangle dest = GetSubScreenRect();
            Vector2 screenDim = SceneRenderer.GetScreenDim();
            v.X = dest.Width / screenDim.X * v.X;
            v.Y = dest.Height / screenDim.Y * v.Y;
            return v;
        }

        /// <summary>
        /// Inverse of ConvertPoint: points inside the sub-screen are made relative to its corner
        /// and scaled up, and points outside become the (-10000, -10000) sentinel.
        /// </summary>
        private static Vector2 ConvertPointBack(Vector2 v)
        {
            Rectangle dest = GetSubScreenRect();
            if (dest.Contains((int)v.X, (int)v.Y))
            {
                v = v - new Vector2(dest.X, dest.Y);
                return ConvertSizeBack(v);
            }
            return new Vector2(-10000, -10000);
        }

        /// <summary>
        /// Inverse of ConvertSize: with the same 640 and 1280 sizes, X 100 becomes 200.
        /// </summary>
        private static Vector2 ConvertSizeBack(Vector2 v)
        {
            Rectangle dest = GetSubScreenRect();
            Vector2 screenDim = SceneRenderer.GetScreenDim();
            v.X = screenDim.X / dest.Width * v.X;
            v.Y = screenDim.Y / dest.Height * v.Y;
            return v;
        }

        /// <summary>
        /// Takes a rectangle in scene coordinates and converts its corner and size to window
        /// coordinates, because ControlManager.TappedRect tests raw window-space touches.
        /// </summary>
        public static bool TappedRect(Rectangle r)
        {
            Vector2 topLeft = ConvertPoint(new Vector2(r.X, r.Y));
            Vector2 size = ConvertSize(new Vector2(r.Width, r.Height));
            return ControlManager.TappedRect(new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)size.X, (int)size.Y));
        }

        public static bool TappedRect(RenderSprite spr)
        {
            return TappedRect(spr.Position, spr.SurfaceScale);
        }
        /// <summary>
        /// Builds a rectangle of the given size centred on the point, truncating to ints.
        /// </summary>
        public static bool TappedRect(Vector2 center, Vector2 size)
        {
            Rectangle r  = new Rectangle((int)(center.X - size.X / 2), (int)(center.Y - size.Y / 2), (int)size.X, (int)size.Y);
            return TappedRect(r);
        }

        /// <summary>
        /// Reused for every GetTouchPoints call to avoid allocating each frame.
        /// </summary>
        static List<Vector2> m_bufferList = new List<Vector2>();
        /// <summary>
        /// The returned list is the shared buffer and is cleared by the next call, so callers must
        /// copy it if they keep it.
        /// </summary>
        public static List<Vector2> GetTouchPoints()
        {
            m_bufferList.Clear();
            TouchCollection raw = ControlManager.GetTouchCollectionRaw();
            for (int i = 0; i < raw.Count; i++)
            {
                if (raw[i].State == TouchLocationState.Moved || raw[i].State == TouchLocationState.Pressed)
                {
                    Vector2 pos = ControlManager.ConvertTouchPoint(raw[i].Position);
                    Vector2 grab = ConvertPointBack(pos);
                    if (grab.X > 0 && grab.Y > 0)
                    {
                        m_bufferList.Add(grab);
                    }
                }
            }
            return m_bufferList;
        }


        /// <summary>
        /// Returns the first active touch inside this sub-screen in scene coordinates, or (-10000,
        /// -10000) when there is none.
        /// </summary>
        public static Vector2 GetPointInSide()
        {
            TouchCollection raw = ControlManager.GetTouchCollectionRaw();
            for (int i = 0; i < raw.Count; i++)
            {
                if (raw[i].State == TouchLocationState.Moved || raw[i].State == TouchLocationState.Pressed)
                {
                    Vector2 pos = ControlManager.ConvertTouchPoint(raw[i].Position);
                    Vector2 grab = ConvertPointBack(pos);
                    if (grab.X > 0 && grab.Y > 0)
                    {
                        return grab;
                    }
                }
            }
            return new Vector2(-10000, -10000);
        }

        /// <summary>
        /// Spawns a red square at 80% alpha (204 of 255) at the camera position, sized to the
        /// screen height.
        /// </summary>
        public static void GenerateHurtParticle()
        {
            Color c = Color.Red;
            c.A = 204;
            ParticleManager.GetParticle().Initialize(SpriteManager.GetImage("images/whitesquare"), SceneRenderer.GetCameraNoShakePosition(), 900000, 500, Vector2.Zero, true, c, c, SceneRenderer.GetScreenDim().Y, SceneRenderer.GetScreenDim().Y, false, new Vector2());

        }

        /// <summary>
        /// Same as GenerateHurtParticle but white and with 900001 in place of 900000.
        /// </summary>
        public static void GenerateLoadParticle()
        {
            Color c = Color.White;
            c.A = 204;
            ParticleManager.GetParticle().Initialize(SpriteManager.GetImage("images/whitesquare"), SceneRenderer.GetCameraNoShakePosition(), 900001, 500, Vector2.Zero, true, c, c, SceneRenderer.GetScreenDim().Y, SceneRenderer.GetScreenDim().Y, false, new Vector2());

        }

        public static float Sensitivity { get { return 2; } }
    }
}
