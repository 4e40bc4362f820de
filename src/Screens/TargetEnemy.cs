/*
 * A moving target that slides back and forth between two random points and, after a
 * difficulty-based countdown, fades in a red glow copy of itself. Targets drives it each frame
 * through Update and Draw and tests hits against the glow sprite exposed by Sprite. Targets also
 * calls Reset on every enemy once one of them reaches full glow.
 */
using System;
using Renderer;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Screens
{
    public class TargetEnemy
    {
        SineModulatedSprite m_sprite;
        RenderSprite m_glow;
        int m_iTimer;
        int m_iTransitionTime;
        Vector2 m_vStartPos;
        Vector2 m_vEndPos;
        int m_transformTimer;
        int m_iSavedTimer;

        public TargetEnemy(RenderSprite spr, RenderSprite sprGlow, float difficulty)
        {
            // The wrapper receives 0.8 and 1.0 times the sprite's width.
            m_sprite = new SineModulatedSprite(spr, 400, spr.WidthScale * 0.8f, spr.WidthScale, false);
            m_glow = sprGlow;
            m_glow.Alpha = 0;

            m_vStartPos = new Vector2(SceneRenderer.GetRand(50, SceneRenderer.GetScreenDim().X - 50), SceneRenderer.GetRand(50, SceneRenderer.GetScreenDim().Y - 50));
            m_vEndPos = new Vector2(SceneRenderer.GetRand(50, SceneRenderer.GetScreenDim().X - 50), SceneRenderer.GetRand(50, SceneRenderer.GetScreenDim().Y - 50));
            m_iTransitionTime = (int)SceneRenderer.GetRand(2500f, 4000f);
            m_iTimer = (int)SceneRenderer.GetRand(0, m_iTransitionTime);

            // t = (sin(2π·timer/period)+1)/2 runs between 0 and 1. At timer 0 the target is
            // midway, at a quarter period it is at the start point, and at three quarters it is at
            // the end point. The random starting timer spreads targets across that cycle.
            float t = (float)(Math.Sin(2 * (float)Math.PI * ((float)m_iTimer / m_iTransitionTime)) + 1.0) / 2.0f;
            m_sprite.Sprite.Position = t * m_vStartPos + (1 - t) * m_vEndPos;
            // The countdown falls linearly with difficulty: 0 gives 7000 ms, 70 gives 3500 ms, and
            // from 126 upward the 700 ms floor applies.
            m_transformTimer = (int)Math.Max(700, (7000) * (140 - difficulty) / 140);
            m_iSavedTimer = m_transformTimer;
        }

        public void Update(TimeTracker gameTime)
        {
            m_iTimer += gameTime.ElapsedMilli;
            if (m_iTimer > m_iTransitionTime)
            {
                m_iTimer -= m_iTransitionTime;
            }

            float t = (float)(Math.Sin(2 * (float)Math.PI * ((float)m_iTimer / m_iTransitionTime)) + 1.0) / 2.0f;
            m_sprite.Sprite.Position = t * m_vStartPos + (1 - t) * m_vEndPos;
            m_sprite.Update(gameTime);

            // The glow follows the moving sprite's position and, below, its pulsing size, so hit
            // tests on the glow match what is drawn.
            m_glow.Position = m_sprite.Sprite.Position;

            m_transformTimer -= gameTime.ElapsedMilli;
            if (m_transformTimer < 0)
            {
                // Alpha rises by one per second of game time, so the glow takes about a second to
                // become full.
                m_glow.Alpha += gameTime.FractionOfSecond;
            }

            m_glow.SurfaceScale = m_sprite.Sprite.SurfaceScale;

            if (m_glow.Alpha > 1f)
            {
                // Clamping to exactly 1f is what lets ShouldDamage use an equality test.
                m_glow.Alpha = 1f;
            }
        }

        public void Reset()
        {
            // Restores the countdown computed at construction and hides the glow again.
            m_transformTimer = m_iSavedTimer;
            m_glow.Alpha = 0;
        }

        public void Draw(TimeTracker gameTime)
        {
            m_sprite.Draw(gameTime);
            m_glow.Draw(gameTime);
        }

        public RenderSprite Sprite { get { return m_glow; } }

        public bool ShouldDamage()
        {
            return m_glow.Alpha == 1f;
        }

    }
}
