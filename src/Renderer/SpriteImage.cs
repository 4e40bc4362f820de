using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// A texture and the source rectangle cut from it.
    /// </summary>
    public class SpriteImage
    {
        public Texture2D Texture;
        public Rectangle Source;

        public SpriteImage(Texture2D texture, Rectangle source)
        {
            Texture = texture;
            Source = source;
        }

        public float Height
        {
            get { return Source.Height; }
            set { Source.Height = (int)value; }
        }
    }
}
