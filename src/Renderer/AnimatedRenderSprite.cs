using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// Steps through columns x rows frames cut from a sheet, starting at the first frame's
    /// rectangle and going right, then down. Each frame has its own sprite and image; the
    /// settable members act on all of them. Times are in seconds.
    /// </summary>
    public class AnimatedRenderSprite
    {
        private List<RenderSprite> m_frames;
        private float m_fSecondsPerFrame;
        private bool m_bLoop;
        private float m_fTimer;

        public AnimatedRenderSprite(string image, float secondsPerFrame, bool loop, Rectangle firstFrame, int columns, int rows, float depth)
        {
            m_frames = new List<RenderSprite>();
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    Rectangle frame = new Rectangle(firstFrame.X + c * firstFrame.Width, firstFrame.Y + r * firstFrame.Height, firstFrame.Width, firstFrame.Height);
                    m_frames.Add(SpriteManager.GetSprite(image, frame, Vector2.Zero, depth));
                }
            }
            m_fSecondsPerFrame = secondsPerFrame;
            m_bLoop = loop;
        }

        public float TotalAnimationTime
        {
            get { return m_fSecondsPerFrame * m_frames.Count; }
        }

        public float Timer
        {
            get { return m_fTimer; }
            set { m_fTimer = value; }
        }

        /// <summary>
        /// True once a non-looping animation has shown its last frame for its full time.
        /// </summary>
        public bool AnimationComplete
        {
            get { return !m_bLoop && m_fTimer >= TotalAnimationTime; }
        }

        public void Update(TimeTracker gameTime)
        {
            m_fTimer += gameTime.FractionOfSecond;
            if (m_bLoop)
            {
                m_fTimer %= TotalAnimationTime;
            }
        }

        public RenderSprite GetRenderSprite()
        {
            return m_frames[Math.Min((int)(m_fTimer / m_fSecondsPerFrame), m_frames.Count - 1)];
        }

        public void Draw(TimeTracker gameTime)
        {
            GetRenderSprite().Draw(gameTime);
        }

        public Vector2 Position
        {
            get { return m_frames[0].Position; }
            set { foreach (RenderSprite s in m_frames) { s.Position = value; } }
        }

        public float Rotation
        {
            get { return m_frames[0].Rotation; }
            set { foreach (RenderSprite s in m_frames) { s.Rotation = value; } }
        }

        public Color Color
        {
            get { return m_frames[0].Color; }
            set { foreach (RenderSprite s in m_frames) { s.Color = value; } }
        }

        public bool Mirror
        {
            get { return m_frames[0].Mirror; }
            set { foreach (RenderSprite s in m_frames) { s.Mirror = value; } }
        }

        public float WidthScale
        {
            get { return m_frames[0].WidthScale; }
            set { foreach (RenderSprite s in m_frames) { s.WidthScale = value; } }
        }
    }
}
