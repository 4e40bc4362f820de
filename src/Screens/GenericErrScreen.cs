/*
 * Covers both halves' view with a dark overlay and a line of text, and waits for the named
 * controller to press A or B to pop itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Renderer;
using MultiTaskWindows1;

namespace Screens
{
    /// <summary>
    /// Shows a message until the controller it names dismisses it with A or B.
    /// </summary>
    public class GenericErrScreen : Screen
    {
        private int m_iControlIndex;
        private string m_message;
        private RenderSprite m_bg;

        /// <summary>
        /// Passes false for update and input, so the screens beneath never update or take input
        /// while it is up; drawParent alone decides whether they still draw.
        /// </summary>
        public GenericErrScreen(int controlIndex, bool drawParent, string message)
            : base(false, drawParent, false)
        {
            m_iControlIndex = controlIndex;
            m_message = message;
            // A white square scaled to the whole screen, tinted black at 0.8 alpha, so whatever is
            // drawn beneath stays faintly visible.
            m_bg = SpriteManager.GetSprite("images/whitesquare", SceneRenderer.GetCameraPosition(), DepthConsts.FADE_DEPTH);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            m_bg.Color = Color.Black;
            m_bg.Alpha = 0.8f;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            SceneRenderer.DrawString(fonts.defaultText, m_message, new Vector2(20, 200), Color.White, DepthConsts.FADE_DEPTH + 1);
        }

        public override void Update(TimeTracker gameTime)
        {
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Only the controller given at construction is read, so the other player's presses are
            // ignored.
            if (ControlManager.PressedButton(m_iControlIndex, Buttons.A) || ControlManager.PressedButton(m_iControlIndex, Buttons.B))
            {
                Game1.PopScreen("");
            }
        }
    }
}
