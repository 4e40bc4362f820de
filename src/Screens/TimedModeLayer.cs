/*
 * Shows a countdown of Game1.ModeTimer during the timed round. It rebuilds the "Ends in" text only
 * when the whole second changes and turns it red for the last three shown numbers. When the timer
 * reaches zero it pops itself with "Kill". Regaining focus with "Exit" makes it pop again with
 * "ExitForced".
 */
using System;
using Renderer;
using Microsoft.Xna.Framework;
using MultiTaskWindows1;

namespace Screens
{
    public class TimedModeLayer : Screen
    {
        private int m_iLastTime;
        private string endsin;
        private string m_sCountdown;

        public TimedModeLayer()
            : base(true, true, true)
        {
            m_iLastTime = Game1.ModeTimer / 1000;
            endsin = "Ends in ";
            // Shows whole seconds plus one, so 2500 ms reads "Ends in 3".
            m_sCountdown = endsin + (m_iLastTime + 1);

        }

        public override void Draw(TimeTracker gameTime)
        {
            Color c = Color.Black;
            if (m_iLastTime < 3)
            {
                c = Color.Red;
            }
            SceneRenderer.DrawString(fonts.courierNewLarge, m_sCountdown, new Vector2(200, 70), c, 100);
        }

        public override void Update(TimeTracker gameTime)
        {
            if (Game1.ModeTimer / 1000 != m_iLastTime)
            {
                m_iLastTime = Game1.ModeTimer / 1000;
                m_sCountdown = endsin + (m_iLastTime + 1);
            }
            if (Game1.ModeTimer <= 0)
            {
                // "Kill" is the message Targets.OnRegainFocus handles by emptying its lives, which
                // ends the round.
                Game1.PopScreen("Kill");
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
