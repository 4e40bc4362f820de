/*
 * Title screen that waits for any controller to press a button. The constructor lays out a
 * stretched background, a pulsing start button, a press-start label and a cover figure. All of
 * them are placed relative to the start button, which sits on the right screen edge when
 * GameControls.IsLeft() is true and on the left edge otherwise. HandleInput stores the controller
 * that responded as the active menu index and pops the screen.
 */
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Input;
using MultiTaskWindows1;

namespace Screens
{
    public class PressStartScreen : Screen
    {
        RenderSprite m_bg;
        static int personType;

        SineModulatedSprite m_startButton;
        RenderSprite m_pressStart;
        RenderSprite m_person;

        string m_playtesterMsg;

        static Color sharedColor;

        public PressStartScreen()
            : base(false, false, false)
        {
            m_bg = SpriteManager.GetSprite("images/menuBg", Vector2.Zero, 0f);

            m_bg.Color = GameScreen.GetBgColor();
            sharedColor = m_bg.Color;
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            // The background covers the screen height but twice its width.
            m_bg.SurfaceScale = new Vector2(m_bg.SurfaceScale.X * 2, m_bg.SurfaceScale.Y);

            m_startButton = new SineModulatedSprite(
                ButtonCreator.GetButton(Buttons.Start, 200f, Vector2.Zero, 100f),
                500, 200, 250);

            if (GameControls.IsLeft())
            {
                m_startButton.Sprite.Position = new Vector2(SceneRenderer.GetScreenDim().X, SceneRenderer.GetScreenDim().Y / 2);
            }
            else
            {
                m_startButton.Sprite.Position = new Vector2(0, SceneRenderer.GetScreenDim().Y / 2);
            }

            m_bg.Position = m_startButton.Sprite.Position;

            if (GameControls.IsLeft())
            {
                // personType is static, so it is rerolled only on the IsLeft branch and otherwise
                // keeps its value from an earlier construction, starting at 0. The truncated
                // random value picks between the two cover images, and trial games always get the
                // first one.
                personType = (int)SceneRenderer.GetRand(0.0f, 2.0f);
            }
            if (personType == 0 || Game1.IsTrial())
            {
                m_person = SpriteManager.GetSprite("images/coverLadies", m_bg.Position, 50f);
            }
            else
            {
                m_person = SpriteManager.GetSprite("images/coverGuy", m_bg.Position, 50f);
            }
            // The origin sits on the left edge at 45% of the image height, and the figure is moved
            // down half a screen from the start button's position.
            m_person.Origin = new Vector2(0, m_person.SurfaceScale.Y / 2)*.9f;
            m_person.WidthScale *= 0.9f;
            m_person.Position += new Vector2(0, SceneRenderer.GetScreenDim().Y / 2);

            // Moves the button 70 px left and 190 px down. The label below is placed from this
            // adjusted position, so this step must come before it.
            m_startButton.Sprite.Position -= new Vector2(70, -190);

            m_pressStart = SpriteManager.GetSprite("images/PressStart", m_startButton.Sprite.Position, 55f);
            m_pressStart.Position += new Vector2(60, 0);

            m_playtesterMsg = "HAI PLAYTESTERS,\n" +
                "Thanks for giving feedback to help improve\n" +
                "my game. I'm very interested in gameplay\n" +
                "feedback and less about \"bugs\". Have fun,\n" +
                "and let me know if any of the games stand\n" +
                "out, are more or less interesting to you,\n" +
                "or anything else you deem useful.\n" +
                "Thanks!   - Sam Rivers";

        }

        public override void Draw(TimeTracker gameTime)
        {
            // Reapplies the static colour captured at construction on every draw.
            m_bg.Color = sharedColor;
            m_bg.Draw(gameTime);

            m_startButton.Draw(gameTime);
            m_pressStart.Draw(gameTime);
            m_person.Draw(gameTime);
        }

        public override void Update(TimeTracker gameTime)
        {
            m_startButton.Update(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.DetectInput() >= 0)
            {
                ControlManager.ActiveMenuIndex = ControlManager.DetectInput();
                Game1.PopScreen("");
            }
        }

    }
}
