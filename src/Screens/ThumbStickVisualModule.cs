/*
 * Draws an on-screen thumbstick in the bottom corner of the current player's side and turns the
 * touch point into a stick vector. GetStickPosition moves the tip sprite toward the touch, clamps
 * it to the area's radius while a drag continues, and returns the tip offset divided by that
 * radius. m_bWasTracking records whether the touch started inside the area, so a finger sliding
 * out keeps steering.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;

namespace Screens
{
    public class ThumbStickVisualModule
    {
        private RenderSprite m_sprArea;
        private RenderSprite m_tip;
        private float m_areaWidth;
        private bool m_bWasTracking;


        public ThumbStickVisualModule(float areaWidth, Vector2 pos)
        {
            if (GameControls.IsLeft())
            {
                // The area is centred 100 units in from the bottom corner on this player's side,
                // with a width of 180, so the radius is 90.
                pos = new Vector2(100, SceneRenderer.GetScreenDim().Y - 100);
            }
            else
            {
                pos = new Vector2(SceneRenderer.GetScreenDim().X - 100, SceneRenderer.GetScreenDim().Y - 100);
            }
            areaWidth = 180;
            m_sprArea = SpriteManager.GetSprite("images/whitesquare", pos, 900000);
            m_tip = SpriteManager.GetSprite("images/whitesquare", pos, 940000);
            m_areaWidth = areaWidth;
            m_sprArea.WidthScale = m_areaWidth;
            m_sprArea.Alpha = .2f;
            m_bWasTracking = false;
        }

        public void Draw(TimeTracker gameTime)
        {
            m_sprArea.Draw(gameTime);
            m_tip.Draw(gameTime);
        }

        /// <summary>
        /// Touching 45 units right of the centre returns (0.5, 0). A drag that moves 180 units
        /// right clamps the tip to the radius and returns (1, 0).
        /// </summary>
        public Vector2 GetStickPosition()
        {
            Vector2 point = GameControls.GetPointInSide();
            // GetPointInSide returns -10000 when nothing is touched, which this test filters out.
            if (point.X >= 0)
            {
                float dif = (m_sprArea.Position - point).Length();
                if (dif < m_areaWidth / 2)
                {
                    m_tip.Position = point;
                    m_bWasTracking = true;
                }
                else if (m_bWasTracking && point.X > 0)
                {
                    Vector2 v = point - m_sprArea.Position;
                    v.Normalize();
                    m_tip.Position = m_sprArea.Position + m_areaWidth / 2 * v;
                }
                else
                {
                    m_bWasTracking = false;
                    m_tip.Position = m_sprArea.Position;
                }
            }
            else
            {
                m_bWasTracking = false;
                m_tip.Position = m_sprArea.Position;
            }
            return -(m_sprArea.Position - m_tip.Position) / (m_areaWidth / 2);
        }

    }
}
