using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A sprite that lives for a while: it moves with its velocity and acceleration and goes
    /// from its start colour and size to its end ones, fading out if asked.
    /// </summary>
    public class Particle
    {
        private RenderSprite m_sprite;
        private int m_iLife, m_iAge;
        private Vector2 m_vVelocity, m_vAcceleration;
        private bool m_bFade;
        private Color m_startColor, m_endColor;
        private float m_fStartSize, m_fEndSize;

        /// <summary>
        /// Sizes are drawn widths; the height keeps the image's aspect.
        /// </summary>
        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool fade, Color startColor, Color endColor, float startSize, float endSize, bool additive, Vector2 acceleration)
        {
            m_sprite = new RenderSprite(image, position, depth);
            m_sprite.BlendAdditive = additive;
            m_iLife = lifeMs;
            m_iAge = 0;
            m_vVelocity = velocity;
            m_vAcceleration = acceleration;
            m_bFade = fade;
            m_startColor = startColor;
            m_endColor = endColor;
            m_fStartSize = startSize;
            m_fEndSize = endSize;
            Step(0);
        }

        internal bool Alive
        {
            get { return m_iAge < m_iLife; }
        }

        internal void Update(TimeTracker gameTime)
        {
            m_iAge += gameTime.ElapsedMilli;
            m_vVelocity += m_vAcceleration * gameTime.FractionOfSecond;
            m_sprite.Position += m_vVelocity * gameTime.FractionOfSecond;
            Step(m_iAge);
        }

        private void Step(int age)
        {
            float t = MathHelper.Clamp(age / (float)m_iLife, 0, 1);
            m_sprite.Color = Color.Lerp(m_startColor, m_endColor, t);
            m_sprite.WidthScale = MathHelper.Lerp(m_fStartSize, m_fEndSize, t);
            m_sprite.Alpha = m_bFade ? 1 - t : 1;
        }

        internal void Draw(TimeTracker gameTime)
        {
            m_sprite.Draw(gameTime);
        }
    }
}
