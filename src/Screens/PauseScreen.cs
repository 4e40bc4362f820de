/*
 * A pause menu of text entries, each paired by index with a delegate in m_activators. Up and Down
 * move a wrapping selection, Activate runs the chosen delegate, and Start, Back or B resume. Each
 * exit path calls Game1.PopScreen with a string ("Resume" or "Exit") that the screen underneath
 * checks in OnRegainFocus. In trial mode a Purchase entry is inserted, and Update removes it once
 * Game1.IsTrial() stops returning true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using MultiTaskWindows1;

namespace Screens
{
    public class PauseScreen:Screen
    {
        /// <summary>
        /// A parameterless action run when its menu entry is activated.
        /// </summary>
        private delegate void ButtonActivator();

        private RenderSprite m_bg;
        /// <summary>
        /// m_text and m_activators are parallel lists: entry i shows m_text[i] and runs
        /// m_activators[i], so they must always be added to and removed from together.
        /// </summary>
        private List<String> m_text;
        private int m_iSelected;
        private List<ButtonActivator> m_activators;
        /// <summary>
        /// True only while the Purchase entry is present. Update uses it to remove that entry just
        /// once.
        /// </summary>
        private bool m_bIsTrial;

        private SoundEffect m_click1;
        private SoundEffect m_click2;
        /// <summary>
        /// Static and reassigned by every constructor, so creating another PauseScreen changes the
        /// colour that each existing instance's background is drawn with.
        /// </summary>
        static Color sharedColor;

        RenderSprite m_burst;
        float m_spinSpeed;

        public PauseScreen () : base (false, false, false)
        {
            m_bg = SpriteManager.GetSprite("images/menuBg", default(Vector2), 0f);
            m_burst = SpriteManager.GetSprite("images/radialburst", default(Vector2), 0.1f);
            m_burst.Color = GameScreen.GetBgColor();
            m_burst.Alpha = .5f;
            m_burst.Position = SceneRenderer.GetCameraPosition();
            m_spinSpeed = SceneRenderer.GetRand(.5f, 1f);
            sharedColor = GameScreen.GetBgColor();
            m_bg.Color = sharedColor;
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            // The background is twice the screen width. It is placed at half the screen height, at
            // the right edge when GameControls.IsLeft() is true and otherwise at the left edge.
            m_bg.SurfaceScale = new Vector2(m_bg.SurfaceScale.X * 2, m_bg.SurfaceScale.Y);
            if (GameControls.IsLeft())
            {
                m_bg.Position = new Vector2(SceneRenderer.GetScreenDim().X, SceneRenderer.GetScreenDim().Y / 2);
            }
            else
            {
                m_bg.Position = new Vector2(0, SceneRenderer.GetScreenDim().Y / 2);
            }
            m_text = new List<string>();
            m_activators = new List<ButtonActivator>();
            m_bIsTrial = false;

            // The order of the Add calls is the display order, top to bottom.
            m_text.Add("Unpause");
            m_activators.Add(Return);
            if (Game1.IsTrial())
            {
                m_text.Add("Purchase");
                m_activators.Add(Purchase);
                m_bIsTrial = true;
            }
            m_text.Add("Return to Level Select");
            m_activators.Add(Exit);

            m_click1 = SoundManager.GetSoundEffect("sounds/click3");
            m_click2 = SoundManager.GetSoundEffect("sounds/click2");
        }

        public void Purchase()
        {
            Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
        }

        public void Return()
        {
            Game1.PopScreen("Resume");
        }

        public void Exit()
        {
            Game1.PopScreen("Exit");
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Color = sharedColor;
            m_bg.Draw(gameTime);
            for (int a = 0; a < m_text.Count; ++a)
            {
                float scale = .5f;
                if (a == m_iSelected)
                {
                    scale = 1f;
                }
                // Each label is centred horizontally on m_bg.Position using its scaled width, and
                // rows step 50 units down. For example, an unselected entry 0 (scale 0.5) sits at
                // bgY - 15 - 100 = bgY - 115, and entry 1 sits at bgY - 65. The selected entry is
                // drawn at full size and the others at half size.
                SceneRenderer.DrawString(fonts.menuFont, m_text[a], m_bg.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.menuFont, m_text[a]) * scale / 2, 30 * scale) - new Vector2(0, (-a * 50) + 100), Color.Black, new Vector2(scale), 100f);
            }
            m_burst.Draw(gameTime);
        }

        public override void Update(TimeTracker gameTime)
        {
            // Spins the burst by m_spinSpeed per second, scaled by this frame's fraction of a
            // second. m_spinSpeed was randomised between 0.5 and 1 at construction.
            m_burst.Rotation += gameTime.FractionOfSecond * m_spinSpeed;

            if (m_bIsTrial)
            {
                if (!Game1.IsTrial())
                {
                    // Purchase is removed by finding the index of its delegate. A delegate freshly
                    // made from the same instance method compares equal to the stored one. The
                    // selection then resets to 0, so m_iSelected cannot point past the shortened
                    // lists.
                    int i = m_activators.IndexOf(Purchase);
                    m_text.RemoveAt(i);
                    m_activators.RemoveAt(i);

                    m_iSelected = 0;
                    m_bIsTrial = false;
                }
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Processing continues after Return(), so other presses in the same frame are still
            // handled.
            if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
            {
                Return();
            }

            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                // The selection wraps: Up from 0 goes to the last entry, and Down from the last
                // entry goes back to 0.
                m_iSelected--;
                if (m_iSelected < 0)
                {
                    m_iSelected = m_text.Count - 1;
                }
                SoundManager.AddSoundToPlay(m_click1, 1f, -.3f);
                return;
            }
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                m_iSelected++;
                if (m_iSelected >= m_text.Count)
                {
                    m_iSelected = 0;
                }
                SoundManager.AddSoundToPlay(m_click1, 1f, .3f);
                return;
            }
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                // Runs the action stored at the selected index. The click is queued after the
                // action has been called.
                m_activators[m_iSelected]();
                SoundManager.AddSoundToPlay(m_click2, 1f, 0);
                return;
            }
        }
    }
}
