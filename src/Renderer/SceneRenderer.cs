using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FontStashSharp;

namespace Renderer
{
    /// <summary>
    /// The scene each half is drawn in: a 480x640 render target seen by a fixed camera at its
    /// centre. Also the game's random numbers and text drawing.
    /// </summary>
    public static class SceneRenderer
    {
        private static readonly Vector2 SCREEN_DIM = new Vector2(480, 640);

        private static SpriteBatch m_batch;
        private static ContentManager m_content;
        private static Random m_rand = new Random();

        public static void SetGraphicsDevice(GraphicsDevice device, GraphicsDeviceManager graphics, SpriteBatch batch, ContentManager content)
        {
            m_batch = batch;
            m_content = content;
            fonts.Reset();
        }

        internal static SpriteBatch GetSpriteBatch()
        {
            return m_batch;
        }

        internal static ContentManager GetContent()
        {
            return m_content;
        }

        /// <summary>
        /// The camera neither moves nor shakes, so there is nothing to advance.
        /// </summary>
        public static void Update(TimeTracker gameTime)
        {
        }

        public static Vector2 GetScreenDim()
        {
            return SCREEN_DIM;
        }

        public static Vector2 GetCameraPosition()
        {
            return SCREEN_DIM / 2.0f;
        }

        public static Vector2 GetCameraNoShakePosition()
        {
            return SCREEN_DIM / 2.0f;
        }

        public static Matrix GetBatchMatrix()
        {
            return Matrix.Identity;
        }

        /// <summary>
        /// A float in [min, max).
        /// </summary>
        public static float GetRand(float min, float max)
        {
            float value = min + m_rand.NextSingle() * (max - min);
            return value < max ? value : min;
        }

        public static void DrawString(SpriteFontBase font, string text, Vector2 topLeft, Color color, float depth)
        {
            DrawString(font, text, topLeft, color, Vector2.One, depth);
        }

        public static void DrawString(SpriteFontBase font, string text, Vector2 topLeft, Color color, Vector2 scale, float depth)
        {
            SpriteManager.QueueString(font, text, topLeft, color, scale, depth);
        }

        public static float GetStringWidth(SpriteFontBase font, string text)
        {
            return font.MeasureString(text).X;
        }
    }
}
