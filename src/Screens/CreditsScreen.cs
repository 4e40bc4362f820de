/*
 * Shows a scrolling credits roll over a black panel that fades in, then fades out and removes
 * itself once the text has scrolled past or the player presses anything. Draw lays out the text
 * from m_fOffset and records where the roll ends in m_fExitPos. Update advances the offset,
 * compares it with that end point and drives m_fFadeTimer, which Draw copies into the panel alpha
 * and the text colour. Exiting always means setting m_bExit and resetting the fade to 1, after
 * which the fade counts down and the screen pops below zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MultiTaskWindows1;
using Renderer;
using Microsoft.Xna.Framework.Input;

namespace Screens
{
    public class CreditsScreen : Screen
    {
        private List<string> m_textBase;
        private List<string> m_textMusic;
        /// <summary>
        /// m_fOffset is how far the roll has scrolled up; m_fFadeTimer is the opacity, rising while
        /// showing and falling from 1 while exiting.
        /// </summary>
        private float m_fOffset, m_fFadeTimer;
        private RenderSprite m_bg;
        private bool m_bExit;
        private float m_fExitPos;

        // Constructor
        public CreditsScreen() :
            base(false, true, false)
        {
            // Create background
            m_bg = SpriteManager.GetSprite("images/whitesquare", new Vector2(), DepthConsts.FADE_DEPTH);
            m_bg.Color = Color.Black;
            m_bg.SurfaceScale = new Vector2(1280, 1280);
            // The panel is centred on the right screen edge when GameControls.IsLeft() is true,
            // otherwise on the left edge; the text is placed 400 units left of that centre, so it
            // follows the same choice.
            if (GameControls.IsLeft())
                m_bg.Position = new Vector2(SceneRenderer.GetScreenDim().X, SceneRenderer.GetScreenDim().Y / 2f);
            else
                m_bg.Position = new Vector2(0, SceneRenderer.GetScreenDim().Y / 2f);
            m_fOffset = 0f;
            m_fFadeTimer = 0f;
            m_bExit = false;

            m_textBase = new List<string>();
            m_textBase.Add("Design and Development");
            m_textBase.Add("Alex Rivers");
            m_textBase.Add("www.alexrivers.example");
            m_textBase.Add("Twitter @AlexRiversGames");

            m_textMusic = new List<string>();
            m_textMusic.Add("Music");
            m_textMusic.Add("Lee BEATS Royalty Free Music");
            m_textMusic.Add("Jordan Lee");
            m_textMusic.Add("www.jordanlee.example");
            m_textMusic.Add("Licensed under");
            m_textMusic.Add("Creative Commons \"Attribution 3.0\"");
            m_textMusic.Add("creativecommons.org/licenses/by/3.0/");
            m_textMusic.Add("");
            m_textMusic.Add("Freesound.org SFX Samples");
            m_textMusic.Add("Licensed under Creative Commons \"Sampling Plus 1.0\"");
            m_textMusic.Add("creativecommons.org/licenses/sampling+/1.0/");
            m_textMusic.Add("from Kestrel (userid: 1000)");
            m_textMusic.Add("curtain_call-16 (id: 18666)");

            // Kept large so Update cannot start the exit before the first Draw computes the real
            // end of the roll.
            m_fExitPos = 5000;
        }

        // Draw game elements
        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            // The alpha set after drawing the panel takes effect on its next draw, while the text
            // colour uses it at once.
            m_bg.Alpha = m_fFadeTimer;

            Color col = Color.White;
            col.A = (byte)(255 * m_bg.Alpha);

            float top = 400f;

            for (int i = 0; i < m_textBase.Count; i++)
            {
                Vector2 pos = SceneRenderer.GetCameraPosition();
                pos += new Vector2(0, -m_fOffset + top);

                pos.X = m_bg.Position.X - 400;

                SceneRenderer.DrawString(fonts.MenuFontItalic,
                                         m_textBase[i],
                                         pos,
                                         col,
                                         new Vector2(.75f, .75f),
                                         m_bg.Depth + 1f);

                top += 40f;
            }

            top += 40f;
            for (int i = 0; i < m_textMusic.Count; i++)
            {
                Vector2 pos = SceneRenderer.GetCameraPosition();
                pos += new Vector2(0, -m_fOffset + top);

                pos.X = m_bg.Position.X - 400;

                SceneRenderer.DrawString(fonts.MenuFontItalic,
                                         m_textMusic[i],
                                         pos,
                                         col,
                                         new Vector2(.45f, .45f),
                                         m_bg.Depth + 1f);

                top += 20f;
            }

            // The roll ends once the offset has carried the last line a further 720 units up.
            m_fExitPos = top + 720;
        }

        // Game logic updated here
        public override void Update(TimeTracker gameTime)
        {
            // Scrolling runs at 60 units per second.
            m_fOffset += gameTime.FractionOfSecond * 60f;

            // The !m_bExit guard keeps the fade from being reset to 1 on every frame after the end
            // is reached.
            if (m_fOffset > m_fExitPos && !m_bExit)
            {
                m_bExit = true;
                m_fFadeTimer = 1f;
            }

            if (m_bExit)
            {
                // Fades out over a second, then the screen pops.
                m_fFadeTimer -= gameTime.FractionOfSecond;
            }
            else
                m_fFadeTimer += gameTime.FractionOfSecond;
            // Starting from 1 and dropping by elapsed seconds, the fade goes below zero about one
            // second after the exit starts.
            if (m_fFadeTimer < 0f)
            {
                Game1.PopScreen("");
            }
        }

        // Exit controls
        public override void HandleInput(TimeTracker gameTime)
        {
            if (!m_bExit)
            {
                if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                   ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    m_bExit = true;
                    m_fFadeTimer = 1f;
                }

                // Any detected input ends the roll early; checking only while not exiting keeps
                // repeated presses from restarting the fade.
                if (ControlManager.DetectInput() >= 0)
                {
                    m_bExit = true;
                    m_fFadeTimer = 1f;
                }
            }
        }
    }
}
