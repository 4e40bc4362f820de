using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// One frame's time. Update takes it from the GameTime; ModTimers scales it, so everything
    /// that moves by FractionOfSecond or ElapsedMilli runs faster as the speed rises.
    /// </summary>
    public class TimeTracker
    {
        private float m_fRawSeconds;
        private float m_fSpeed = 1.0f;

        public void Update(GameTime gameTime)
        {
            m_fRawSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void ModTimers(float speed)
        {
            m_fSpeed = speed;
        }

        /// <summary>
        /// The frame's seconds, scaled by the speed.
        /// </summary>
        public float FractionOfSecond
        {
            get { return m_fRawSeconds * m_fSpeed; }
        }

        /// <summary>
        /// The frame's milliseconds, scaled by the speed.
        /// </summary>
        public int ElapsedMilli
        {
            get { return (int)(m_fRawSeconds * m_fSpeed * 1000.0f); }
        }
    }
}
