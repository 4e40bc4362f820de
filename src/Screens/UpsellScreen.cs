/*
 * Shows a trial-mode notice that a level is locked, with Purchase and Cancel options, on a
 * coloured panel over a spinning burst. The constructor picks colours and places the panel
 * according to GameControls.IsLeft. Update spins the burst and closes the screen as soon as
 * Game1.IsTrial is false, and HandleInput toggles between the two options and acts on activation.
 */
using System.Collections.Generic;
using Renderer;
using Microsoft.Xna.Framework;
using MultiTaskWindows1;

namespace Screens
{
    public class UpsellScreen : Screen
    {
        private RenderSprite m_bg;
        private List<string> m_text;
        private List<string> m_options;
        private int m_iIndex;
        /// <summary>
        /// Static, so each new instance overwrites the colour and spin speed shared by every
        /// UpsellScreen.
        /// </summary>
        private static Color sharedColor;
        private RenderSprite m_burst;
        private static float m_spinSpeed;
        public UpsellScreen()
            : base(false, false, false)
        {
            m_spinSpeed = SceneRenderer.GetRand(0.5f, 1);
            m_burst = SpriteManager.GetSprite("images/radialburst", new Vector2(), 0.1f);
            m_burst.Color = GameScreen.GetBgColor();
            m_burst.Alpha = 0.5f;
            m_bg = SpriteManager.GetSprite("images/menuBg", new Vector2(), 0);
            m_bg.Color = GameScreen.GetBgColor();
            // Picks the background colour again while green is strictly greater than both red and
            // blue.
            while (m_bg.Color.G > m_bg.Color.R && m_bg.Color.G > m_bg.Color.B)
            {
                m_bg.Color = GameScreen.GetBgColor();
            }
            sharedColor = m_bg.Color;
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            // The panel is twice the screen width and is centred on the right or left screen edge
            // below, depending on IsLeft; the burst is widened to match and centred on it.
            m_bg.SurfaceScale *= new Vector2(2, 1);
            m_bg.Position = SceneRenderer.GetScreenDim() / 2;

            m_text = new List<string>();
            m_text.Add("This level is locked in trial mode.");
            m_text.Add("You must purchase the full game to");
            m_text.Add("play this level.");
            m_options = new List<string>();
            m_options.Add("Purchase");
            m_options.Add("Cancel");
            m_iIndex = 0;


            if (GameControls.IsLeft())
            {
                m_bg.Position += new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, 0);
            }
            else
            {

                m_bg.Position -= new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, 0);
            }

            m_burst.WidthScale *= 2;
        
            m_burst.Position = m_bg.Position;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_burst.Draw(gameTime);
            // The colour is restored from the static field every frame before drawing.
            m_bg.Color = sharedColor;
            m_bg.Draw(gameTime);

            for (int i = 0; i < m_text.Count; i++)
            {
                // Each line is centred horizontally on the panel, and the three lines sit 100, 50
                // and 0 above its centre.
                SceneRenderer.DrawString(fonts.INERTIA, m_text[i], m_bg.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.INERTIA, m_text[i]) / 2.0f, 100 - 50 * i), Color.Black, 100);
            }
            for (int i = 0; i < m_options.Count; i++)
            {
                Color col = Color.Black;
                if (m_iIndex == i) { col = Color.Lime; }
                // The options sit 100 and 150 below the panel centre, with the selected one in
                // lime.
                SceneRenderer.DrawString(fonts.INERTIA, m_options[i], m_bg.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.INERTIA, m_options[i]) / 2.0f, -100 - 50 * i), col, 100);
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Rotation advances by the fraction of a second elapsed times the shared spin speed.
            m_burst.Rotation += gameTime.FractionOfSecond * m_spinSpeed;
            // The screen closes itself once the game is no longer a trial.
            if (!Game1.IsTrial())
            {
                Game1.PopScreen("");
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // With only two options, both up and down simply toggle the index between 0 and 1.
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                m_iIndex = 1 - m_iIndex;
            }
            else if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                m_iIndex = 1 - m_iIndex;
            }
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                if (m_iIndex == 0)
                {
                    // Purchase opens the purchase screen only when IsLeft is true; otherwise
                    // activating it does nothing.
                    if (GameControls.IsLeft())
                    {
                        Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
                    }
                }
                else
                {
                    Game1.PopScreen("");
                }
            }
        }
    }
}
