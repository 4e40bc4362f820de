/*
 * Shows a countdown of the practice pre-timer and closes the practice phase when it runs out.
 * Update turns Game1.PreTimer milliseconds into whole seconds, rebuilds the text only when that
 * second changes, and at zero pops itself with "Exit". If it regains focus with "Exit", it pops
 * again with "ExitForced".
 */
using System;
using Renderer;
using Microsoft.Xna.Framework;
using MultiTaskWindows1;

namespace Screens
{
    public class PracticeModeLayer : Screen
    {
        private int m_iLastTime;
        private string endsin;
        private string m_sCountdown;

        public PracticeModeLayer()
            : base(true, true, true)
        {
            m_iLastTime = Game1.PreTimer / 1000;
            endsin = "Ends in ";
            // Integer division plus one rounds the seconds up for display: 2500 ms gives 2, shown
            // as "Ends in 3".
            m_sCountdown = endsin+(m_iLastTime + 1);
            
        }

        public override void Draw(TimeTracker gameTime)
        {
            Color c = Color.Black;
            // The text turns red once the stored second drops below 3, which covers the shown
            // numbers 3, 2 and 1.
            if (m_iLastTime < 3)
            {
                c = Color.Red;
            }
            SceneRenderer.DrawString(fonts.courierNewLarge, m_sCountdown, new Vector2(200, 70), c, 100);
        }

        public override void Update(TimeTracker gameTime)
        {
            if (Game1.PreTimer / 1000 != m_iLastTime)
            {
                m_iLastTime = Game1.PreTimer / 1000;
                m_sCountdown = endsin + (m_iLastTime + 1);
            }
            if (Game1.PreTimer <= 0)
            {
                Game1.PopScreen("Exit");
                GameControls.GenerateLoadParticle();
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            if (applicatorInfo.Equals("Exit"))
            {
                Game1.PopScreen("ExitForced");
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
        }
    }
}
