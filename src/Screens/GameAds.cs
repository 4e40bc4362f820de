/*
 * Shows one of four advert sprites at a time and lets the player step through them, closing the
 * screen on a back input. The constructor builds the sprite list and picks the starting index.
 * HandleInput moves that index with wraparound or pops the screen, and Draw renders the sprite the
 * index points to. The index is static, so it carries over between instances of this screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;

namespace Screens
{
    public class GameAds : Screen
    {
        private List<RenderSprite> m_otherGames;
        /// <summary>
        /// Static, so a new GameAds built with first set to false continues one past the advert
        /// shown last time.
        /// </summary>
        private static int m_iOtherGame;
        public GameAds(bool first)
            : base(false, false, false)
        {
            m_otherGames = new List<RenderSprite>();

            // The vertical centre is kept; X is set to the right edge when IsLeft is true and to
            // the left edge otherwise.
            Vector2 vPos = SceneRenderer.GetScreenDim() / 2.0f;
            if (GameControls.IsLeft())
            {
                vPos.X = SceneRenderer.GetScreenDim().X;
            }
            else
            {
                vPos.X = 0.0f;
            }
            m_otherGames.Add(SpriteManager.GetSprite("images/adverts/bmx2Ad", vPos, 100.0f));
            m_otherGames.Add(SpriteManager.GetSprite("images/adverts/tankAd", vPos, 100.0f));
            m_otherGames.Add(SpriteManager.GetSprite("images/adverts/hardAd", vPos, 100.0f));
            m_otherGames.Add(SpriteManager.GetSprite("images/adverts/MMMAd", vPos, 100.0f));

            // The index only advances or resets when IsLeft is true; otherwise it keeps its
            // earlier static value.
            if (GameControls.IsLeft())
            {
                if (!first)
                {
                    // With four adverts, index 3 becomes 4, which wraps to 0.
                    m_iOtherGame++;
                    if (m_iOtherGame >= m_otherGames.Count)
                    {
                        m_iOtherGame = 0;
                    }
                }
                else
                {
                    m_iOtherGame = 0;
                }
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            // Relies on the index staying within 0 to Count - 1, which the wrap checks keep.
            m_otherGames[m_iOtherGame].Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            if (GameControls.IsLeft())
            {
                if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex) || ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
                {
                    // From 0 this gives -1, which wraps to the last advert, index 3.
                    m_iOtherGame--;

                    if (m_iOtherGame < 0)
                    {
                        m_iOtherGame = m_otherGames.Count - 1;
                    }
                }

                if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
                {
                    m_iOtherGame++;

                    if (m_iOtherGame >= m_otherGames.Count)
                    {
                        m_iOtherGame = 0;
                    }
                }
            }

            // Back, Start or B close the screen on either side, even when the stepping inputs are
            // ignored.
            if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex) ||
                 ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
            {
                MultiTaskWindows1.Game1.PopScreen("");
            }
        }
        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
