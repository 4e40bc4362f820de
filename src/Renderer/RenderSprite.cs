using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// A sprite placed by its centre. Origin moves the anchor away from the centre, in drawn
    /// pixels, and rotation turns around the anchor. The drawn size is kept as a scale of the
    /// source, so it starts at the source size.
    /// </summary>
    public class RenderSprite
    {
        private SpriteImage m_image;
        private Vector2 m_vScale;

        public Vector2 Position;
        public Vector2 Origin;
        public float Rotation;
        public Color Color;
        public float Alpha;
        public float Depth;
        public bool Mirror;
        public bool BlendAdditive;

        public RenderSprite(SpriteImage image, Vector2 position, float depth)
        {
            m_image = image;
            Position = position;
            Depth = depth;
            m_vScale = Vector2.One;
            Color = Color.White;
            Alpha = 1.0f;
        }

        public SpriteImage GetSpriteImage()
        {
            return m_image;
        }

        public Vector2 SurfaceScale
        {
            get { return new Vector2(m_image.Source.Width, m_image.Source.Height) * m_vScale; }
            set { m_vScale = value / new Vector2(m_image.Source.Width, m_image.Source.Height); }
        }

        /// <summary>
        /// The drawn width; setting it scales the height by the same factor.
        /// </summary>
        public float WidthScale
        {
            get { return SurfaceScale.X; }
            set { m_vScale *= value / SurfaceScale.X; }
        }

        public void Draw(TimeTracker gameTime)
        {
            SpriteManager.Queue(this);
        }

        internal RenderSprite Snapshot()
        {
            return (RenderSprite)MemberwiseClone();
        }

        internal void DrawNow(SpriteBatch batch)
        {
            Vector2 origin = new Vector2(m_image.Source.Width, m_image.Source.Height) / 2.0f + Origin / m_vScale;
            SpriteEffects effects = Mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            batch.Draw(m_image.Texture, Position, m_image.Source, Color * Alpha, Rotation, origin, m_vScale, effects, 0);
        }
    }
}
