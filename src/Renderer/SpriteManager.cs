using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FontStashSharp;

namespace Renderer
{
    /// <summary>
    /// Loads images from the content folder as PNG and keeps the sprites and strings the screens
    /// queue; Draw puts them into the open SpriteBatch, lowest depth first, so a higher depth is
    /// on top.
    /// </summary>
    public static class SpriteManager
    {
        /// <summary>
        /// What a queued sprite or string looked like when it was queued: a screen may change the
        /// sprite afterwards, and that shows only on the next frame.
        /// </summary>
        private class QueuedDraw
        {
            public float Depth;
            public bool Additive;
            public RenderSprite Sprite;
            public SpriteFontBase Font;
            public string Text;
            public Vector2 Position;
            public Color Color;
            public Vector2 Scale;
        }

        private static GraphicsDevice m_device;
        private static ContentManager m_content;
        private static Dictionary<string, Texture2D> m_textures = new Dictionary<string, Texture2D>();
        private static List<QueuedDraw> m_queue = new List<QueuedDraw>();

        public static void Initialize(GraphicsDevice device, ContentManager content)
        {
            m_device = device;
            m_content = content;
            m_textures.Clear();
            m_queue.Clear();
        }

        public static SpriteImage GetImage(string name)
        {
            Texture2D texture = GetTexture(name);
            return new SpriteImage(texture, texture.Bounds);
        }

        public static SpriteImage GetImage(string name, Rectangle source)
        {
            return new SpriteImage(GetTexture(name), source);
        }

        public static RenderSprite GetSprite(string name, Vector2 position, float depth)
        {
            return new RenderSprite(GetImage(name), position, depth);
        }

        public static RenderSprite GetSprite(string name, Rectangle source, Vector2 position, float depth)
        {
            return new RenderSprite(GetImage(name, source), position, depth);
        }

        private static Texture2D GetTexture(string name)
        {
            Texture2D texture;
            if (!m_textures.TryGetValue(name, out texture))
            {
                using (Stream stream = TitleContainer.OpenStream(Path.Combine(m_content.RootDirectory, name + ".png")))
                {
                    texture = Texture2D.FromStream(m_device, stream);
                }
                m_textures[name] = texture;
            }
            return texture;
        }

        internal static void Queue(RenderSprite sprite)
        {
            m_queue.Add(new QueuedDraw { Depth = sprite.Depth, Additive = sprite.BlendAdditive, Sprite = sprite.Snapshot() });
        }

        internal static void QueueString(SpriteFontBase font, string text, Vector2 position, Color color, Vector2 scale, float depth)
        {
            m_queue.Add(new QueuedDraw { Depth = depth, Font = font, Text = text, Position = position, Color = color, Scale = scale });
        }

        /// <summary>
        /// Draws and empties the queue inside the SpriteBatch that Game1 has begun; additive
        /// sprites get a batch of their own and the batch is then begun again as Game1 began it.
        /// Game1 passes endOfHalf true for the flushes that follow the top screen.
        /// </summary>
        public static void Draw(GameTime gameTime, bool endOfHalf)
        {
            SpriteBatch batch = SceneRenderer.GetSpriteBatch();
            foreach (QueuedDraw d in m_queue.OrderBy(q => q.Depth).ToList())
            {
                if (d.Additive)
                {
                    batch.End();
                    batch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, SceneRenderer.GetBatchMatrix());
                }
                if (d.Sprite != null)
                {
                    d.Sprite.DrawNow(batch);
                }
                else
                {
                    d.Font.DrawText(batch, d.Text, d.Position, d.Color, scale: d.Scale);
                }
                if (d.Additive)
                {
                    batch.End();
                    batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, SceneRenderer.GetBatchMatrix());
                }
            }
            m_queue.Clear();
        }
    }
}
