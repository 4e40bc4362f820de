/*
 * Shows a black screen with the game's name centred, counts down its milliseconds in Update, and
 * pops itself when they run out; nothing beneath it draws, updates or takes input meanwhile.
 */
using Microsoft.Xna.Framework;
using Renderer;
using MultiTaskWindows1;

namespace Screens
{
    /// <summary>
    /// A plain splash with the game's name; it pops itself after its time, which shows the
    /// screen beneath.
    /// </summary>
    public class SplashScreen : Screen
    {
        private int m_iTimeLeft;
        private RenderSprite m_bg;

        public SplashScreen(int milliseconds)
            : base(false, false, false)
        {
            m_iTimeLeft = milliseconds;
            m_bg = SpriteManager.GetSprite("images/whitesquare", SceneRenderer.GetCameraPosition(), 0);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            m_bg.Color = Color.Black;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            string name = Game1.GameName;
            // Centred by subtracting half the string's width, and raised 20 pixels above the
            // camera centre.
            Vector2 pos = SceneRenderer.GetCameraPosition() - new Vector2(SceneRenderer.GetStringWidth(fonts.MenuFont, name) / 2, 20);
            SceneRenderer.DrawString(fonts.MenuFont, name, pos, Color.White, 100);
        }

        public override void Update(TimeTracker gameTime)
        {
            // ElapsedMilli is scaled by the speed and truncated, so at 1/60 s frames and speed 1
            // each frame counts 16 ms, not 16.67, and 5000 ms take 313 frames, about 5.2 s.
            m_iTimeLeft -= gameTime.ElapsedMilli;
            if (m_iTimeLeft <= 0)
            {
                Game1.PopScreen("");
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
        }
    }
}
