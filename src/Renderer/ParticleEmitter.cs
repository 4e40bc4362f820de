using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// Starts bursts of particles in the current half. Each value that comes as a min and a max
    /// is picked at random between the two for each particle.
    /// </summary>
    public class ParticleEmitter
    {
        private SpriteImage m_image;
        private float m_fDepth, m_fDepthStep;
        private bool m_bFade, m_bAdditive;
        private Color[] m_startColors, m_endColors;
        private Vector2 m_vAcceleration, m_vPositionVariance, m_vVelocityOffset;
        private int m_iLifeMin, m_iLifeMax;
        private float m_fSpeedMin, m_fSpeedMax, m_fAngleMin, m_fAngleMax;
        private float m_fStartSizeMin, m_fStartSizeMax, m_fEndSizeMin, m_fEndSizeMax;
        private int m_iMaxPerBurst;

        public Vector2 Position;

        /// <summary>
        /// True: each particle takes one of the two start colours and one of the two end colours
        /// at random. False: every particle goes from the first start colour to the first end one.
        /// </summary>
        public bool RandomizeColor;

        /// <summary>
        /// depthStep lifts each particle of a burst above the one before; speeds are in pixels per
        /// second along an angle in radians (0 is +X); sizes are drawn widths.
        /// </summary>
        public ParticleEmitter(SpriteImage image, Vector2 position, float depth, bool fade, bool additive,
            Color startColor1, Color startColor2, Color endColor1, Color endColor2,
            Vector2 acceleration, float depthStep, Vector2 positionVariance, int lifeMinMs, int lifeMaxMs,
            float speedMin, float speedMax, float angleMin, float angleMax, Vector2 velocityOffset,
            float startSizeMin, float startSizeMax, float endSizeMin, float endSizeMax, int maxPerBurst)
        {
            m_image = image;
            Position = position;
            m_fDepth = depth;
            m_bFade = fade;
            m_bAdditive = additive;
            m_startColors = new Color[] { startColor1, startColor2 };
            m_endColors = new Color[] { endColor1, endColor2 };
            m_vAcceleration = acceleration;
            m_fDepthStep = depthStep;
            m_vPositionVariance = positionVariance;
            m_iLifeMin = lifeMinMs;
            m_iLifeMax = lifeMaxMs;
            m_fSpeedMin = speedMin;
            m_fSpeedMax = speedMax;
            m_fAngleMin = angleMin;
            m_fAngleMax = angleMax;
            m_vVelocityOffset = velocityOffset;
            m_fStartSizeMin = startSizeMin;
            m_fStartSizeMax = startSizeMax;
            m_fEndSizeMin = endSizeMin;
            m_fEndSizeMax = endSizeMax;
            m_iMaxPerBurst = maxPerBurst;
        }

        public void CreateBurst(int count)
        {
            for (int i = 0; i < count && i < m_iMaxPerBurst; i++)
            {
                float angle = SceneRenderer.GetRand(m_fAngleMin, m_fAngleMax);
                Vector2 velocity = SceneRenderer.GetRand(m_fSpeedMin, m_fSpeedMax) * new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle)) + m_vVelocityOffset;
                Vector2 position = Position + new Vector2(SceneRenderer.GetRand(-1, 1) * m_vPositionVariance.X, SceneRenderer.GetRand(-1, 1) * m_vPositionVariance.Y);
                Color start = m_startColors[0], end = m_endColors[0];
                if (RandomizeColor)
                {
                    start = m_startColors[(int)SceneRenderer.GetRand(0, 2)];
                    end = m_endColors[(int)SceneRenderer.GetRand(0, 2)];
                }
                ParticleManager.GetParticle().Initialize(m_image, position, m_fDepth + i * m_fDepthStep,
                    (int)SceneRenderer.GetRand(m_iLifeMin, m_iLifeMax), velocity, m_bFade, start, end,
                    SceneRenderer.GetRand(m_fStartSizeMin, m_fStartSizeMax), SceneRenderer.GetRand(m_fEndSizeMin, m_fEndSizeMax),
                    m_bAdditive, m_vAcceleration);
            }
        }
    }
}
