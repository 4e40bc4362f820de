using System.Collections.Generic;

namespace Renderer
{
    /// <summary>
    /// Each half has its own particles; SetLeft picks the half that GetParticle, Update and Draw
    /// work on.
    /// </summary>
    public static class ParticleManager
    {
        private static List<Particle> m_left, m_right, m_current;

        public static void Initialize()
        {
            m_left = new List<Particle>();
            m_right = new List<Particle>();
            m_current = m_left;
        }

        public static void SetLeft(bool isLeft)
        {
            m_current = isLeft ? m_left : m_right;
        }

        /// <summary>
        /// A particle of the current half, to be started with its Initialize.
        /// </summary>
        public static Particle GetParticle()
        {
            Particle p = new Particle();
            m_current.Add(p);
            return p;
        }

        public static void Update(TimeTracker gameTime)
        {
            foreach (Particle p in m_current)
            {
                p.Update(gameTime);
            }
            m_current.RemoveAll(p => !p.Alive);
        }

        public static void Draw(TimeTracker gameTime)
        {
            foreach (Particle p in m_current)
            {
                p.Draw(gameTime);
            }
        }
    }
}
