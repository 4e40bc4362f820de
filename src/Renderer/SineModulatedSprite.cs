using System;

namespace Renderer
{
    /// <summary>
    /// Swings its sprite's width between a minimum and a maximum over a period in milliseconds.
    /// </summary>
    public class SineModulatedSprite
    {
        private float m_fPeriod;
        private float m_fMinWidth;
        private float m_fMaxWidth;
        private float m_fTimer;

        public RenderSprite Sprite;

        /// <summary>
        /// randomPhase starts the swing at a random point, so sprites made together do not pulse in
        /// step.
        /// </summary>
        public SineModulatedSprite(RenderSprite sprite, float periodMs, float minWidth, float maxWidth, bool randomPhase = false)
        {
            Sprite = sprite;
            m_fPeriod = periodMs;
            SetNewWidths(minWidth, maxWidth);
            m_fTimer = randomPhase ? SceneRenderer.GetRand(0, periodMs) : 0;
            Sprite.WidthScale = Width;
        }

        public void SetNewWidths(float minWidth, float maxWidth)
        {
            m_fMinWidth = minWidth;
            m_fMaxWidth = maxWidth;
        }

        public float Width
        {
            get { return m_fMinWidth + (m_fMaxWidth - m_fMinWidth) * (float)(Math.Sin(2 * Math.PI * m_fTimer / m_fPeriod) + 1) / 2; }
        }

        public void Update(TimeTracker gameTime)
        {
            m_fTimer = (m_fTimer + gameTime.ElapsedMilli) % m_fPeriod;
            Sprite.WidthScale = Width;
        }

        public void Draw(TimeTracker gameTime)
        {
            Sprite.Draw(gameTime);
        }
    }
}
