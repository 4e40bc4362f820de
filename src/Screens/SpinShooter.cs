/*
 * A minigame in which a shooter at the screen centre is aimed with a stick and fires outward while
 * the stick is tilted, as enemies spawn on the screen edge and move toward it. HandleInput sets
 * the target angle and shooting state. Update applies the rotation, counts down the bullet and
 * enemy timers, moves entities, resolves enemy–shooter and bullet–enemy hits, and ends the round
 * when no lives remain. The spawn interval and enemy speed come from two NumericTranslator tables
 * keyed by Game1.Difficulty. Score only changes when Game1.PreTimer is not positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Graphics;
using MathTools;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using MultiTaskWindows1;

namespace Screens
{
    public class SpinShooter:Screen
    {
        /// <summary>
        /// Distance per second; Update scales it by the frame's fraction of a second.
        /// </summary>
        private const float BULLET_SPEED = 1000;
        /// <summary>
        /// Minimum milliseconds between shots while aiming. m_iBulletSpawnTimer counts down from
        /// this value using ElapsedMilli.
        /// </summary>
        private const int BULLET_RATE = 300;
        private const float SPIN_SPEED = 5;
        private const int NUM_LIVES = 3;

        /// <summary>
        /// Drawn while not shooting. Update copies m_spr's rotation to it so both sprites face the
        /// same way.
        /// </summary>
        private SineModulatedSprite m_sprNoShoot;
        private AnimatedRenderSprite m_spr;
        private RenderSprite m_bg;
        private List<RenderSprite> m_bullets;
        private List<SineModulatedSprite> m_enemies;
        /// <summary>
        /// Rotation the shooter takes on the next Update. FireHandler adds 2π to negative values.
        /// </summary>
        private float m_fTargetAngle;
        private int m_iBulletSpawnTimer;
        private int m_iEnemySpawnTimer;
        
        private bool m_bShooting;

        private List<RenderSprite> m_lives;
        private Microsoft.Xna.Framework.Audio.SoundEffect m_shootSound, m_deathSound;
        /// <summary>
        /// The life icon most recently removed, kept so Update can fade, grow and spin it.
        /// </summary>
        private RenderSprite m_lostLife;

        private float m_fScore;
        private string m_scoreString;

        private List<SpriteImage> m_SplatImgs;
        private List<AnimatedRenderSprite> m_explode;

        /// <summary>
        /// Maps difficulty to milliseconds until the next enemy spawn.
        /// </summary>
        private NumericTranslator m_SpawnTimes;
        /// <summary>
        /// Maps difficulty to enemy movement per second.
        /// </summary>
        private NumericTranslator m_EnemySpeeds;

        List<RenderSprite> m_controlHelpers;
        string m_controlHelperText;

        /// <summary>
        /// Ignored during the pre-timer. A gain is reported to Game1.RespondScoreChange before it
        /// is applied. A loss is clamped so the score never drops below zero: with score 4,
        /// AddScore(-10) gives f = -min(10, 4) = -4. Game1.Score moves by the same amount.
        /// </summary>
        void AddScore(float f)
        {
            if (Game1.PreTimer > 0)
            {
                return;
            }
            if (f > 0)
            {
                Game1.RespondScoreChange(m_fScore, m_fScore + f);
            }
            else
            {
                f = -Math.Min(-f, m_fScore);
            }
            Game1.Score += f;
            m_fScore += f;
            m_scoreString = "Score: " + (int)m_fScore;
        }

        /// <summary>
        /// Truncates the interpolated interval to whole milliseconds.
        /// </summary>
        int GetNextSpawnTime(float difficulty)
        {
            return (int)(m_SpawnTimes.GetVal(difficulty));
        }

        float GetEnemySpeed(float difficulty)
        {
            return m_EnemySpeeds.GetVal(difficulty);
        }

        public SpinShooter () : base (false, false, false)
        {
            m_SpawnTimes = new NumericTranslator();
            // The spawn interval holds at 2200 ms up to difficulty 10, falls linearly to 650 ms at
            // 80 (difficulty 45 gives 1425 ms), and stays at 650 ms above that.
            m_SpawnTimes.AddVal(0, 2200f);
            m_SpawnTimes.AddVal(10, 2200f);
            m_SpawnTimes.AddVal(80, 650f);

            m_EnemySpeeds = new NumericTranslator();
            // Enemy speed holds at 100 up to difficulty 10, rises linearly to 200 at 80
            // (difficulty 45 gives 150), and stays at 200 above that.
            m_EnemySpeeds.AddVal(0, 100f);
            m_EnemySpeeds.AddVal(10, 100f);
            m_EnemySpeeds.AddVal(80, 200f);

            m_fScore = 0;
            if (Game1.PreTimer > 0)
            {
                m_scoreString = "Practice Mode";
            }
            else
            {
                m_scoreString = "Score: 0";
            }
            m_sprNoShoot = new SineModulatedSprite(SpriteManager.GetSprite("images/games/spinShootSprites", new Rectangle(0, 0, 82, 88), SceneRenderer.GetScreenDim() / 2, 100f), 500, 78f, 82f, true);
            m_spr = new AnimatedRenderSprite("images/games/spinShootSprites", 0.05f, true, new Rectangle(0, 0, 82, 88), 3, 2, 100f);
            // The timer is moved to just before the end of the animation, so the image
            // GetRenderSprite returns at that point gets 15 added to its height. The timer is then
            // rewound so playback starts from 0.
            m_spr.Timer = m_spr.TotalAnimationTime - .01f;
            m_spr.GetRenderSprite().GetSpriteImage().Height += 15f;
            m_spr.Timer = 0;
            m_spr.Position = SceneRenderer.GetScreenDim() / 2;

            m_bg = SpriteManager.GetSprite("images/games/spinShootBg", SceneRenderer.GetCameraPosition(), 0f);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();

            m_enemies = new List<SineModulatedSprite>();
            m_bullets = new List<RenderSprite>();
            m_fTargetAngle = 0f;
            m_iBulletSpawnTimer = BULLET_RATE;
            // The first enemy uses difficulty 0, which gives 2200 ms.
            m_iEnemySpawnTimer = GetNextSpawnTime(0f);

            m_lives = new List<RenderSprite>();
            for (int a = 0; a < NUM_LIVES; ++a)
            {
                // Life icons reuse the idle shooter's image and are laid out 50 units apart
                // starting at x = 50.
                m_lives.Add(new RenderSprite(m_sprNoShoot.Sprite.GetSpriteImage(), new Vector2(50, 50), 1000f));
                m_lives[a].WidthScale = 50f;
                m_lives[a].Position = new Vector2(50 + 50 * a, 50);
            }

            m_shootSound = SoundManager.GetSoundEffect("sounds/spinShootShoot");
            m_deathSound = SoundManager.GetSoundEffect("sounds/spinShootDeath");

            m_SplatImgs = new List<SpriteImage>();
            m_SplatImgs.Add(SpriteManager.GetImage("images/games/spinShootSprites2", new Rectangle(0, 0, 58, 58)));
            m_SplatImgs.Add(SpriteManager.GetImage("images/games/spinShootSprites2", new Rectangle(58, 0, 58, 58)));
            m_SplatImgs.Add(SpriteManager.GetImage("images/games/spinShootSprites2", new Rectangle(58 * 2, 0, 58, 58)));
            m_SplatImgs.Add(SpriteManager.GetImage("images/games/spinShootSprites2", new Rectangle(58 * 3, 0, 58, 58)));
            m_SplatImgs.Add(SpriteManager.GetImage("images/games/spinShootSprites2", new Rectangle(0, 58, 58, 58)));

            m_explode = new List<AnimatedRenderSprite>();
            m_explode.Add(new AnimatedRenderSprite("images/games/spinShootSprites2", .10f, false, new Rectangle(0, 116, 58, 58), 4, 1, 200f));
        }

        public void InitControlHelpers()
        {
            // Draw reads this list and calls Last() on it, so this method must run before the
            // first Draw. It always adds exactly one button.
            m_controlHelpers = new List<RenderSprite>();
            Vector2 pos = new Vector2(70, 140);
            if (GameControls.IsLeft())
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftStick, 80, pos, 2000f));
            }
            else
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightStick, 80, pos, 2000f));
            }

            m_controlHelperText = "Aim";
        }

        void SpawnBullet()
        {
            SoundManager.AddSoundToPlay(m_shootSound, 0.8f, 0f);
            RenderSprite bull = SpriteManager.GetSprite("images/games/spinShootSprites", new Rectangle(87, 175, 81, 81), default(Vector2), 10f);
            // The bullet starts one unit from the shooter's centre in the direction (-sin r, cos
            // r). Update moves each bullet along the normalised shooter-to-bullet vector, so this
            // offset sets its heading. A bullet starting exactly at the centre would give a
            // zero-length difference with no direction to normalise.
            bull.Position = m_spr.Position + new Vector2(-(float)Math.Sin(m_spr.Rotation), (float)Math.Cos(m_spr.Rotation));
            m_bullets.Add(bull);
        }

        /// <summary>
        /// Returns the unit vector pointing from v2 toward v1.
        /// </summary>
        Vector2 GetVectorBetween(Vector2 v1, Vector2 v2)
        {
            Vector2 ret = v1 - v2;
            ret.Normalize();
            return ret;
        }

        void SpawnEnemy()
        {
            RenderSprite enemy = SpriteManager.GetSprite("images/games/spinShootSprites", new Rectangle(3, 198, 46, 54), default(Vector2), 10f);
            // A random colour per enemy. Splats and the explosion copy this colour when the enemy
            // is hit.
            enemy.Color = new Color(SceneRenderer.GetRand(0, 1), SceneRenderer.GetRand(0, 1), SceneRenderer.GetRand(0,1f));

            // Picks a random point along the screen perimeter, walking top, right, bottom, then
            // left. On the 480x640 screen, 600 maps to (480, 120) on the right edge.
            float pos = SceneRenderer.GetRand(0f, 2f * (SceneRenderer.GetScreenDim().X + SceneRenderer.GetScreenDim().Y));
            if (pos < SceneRenderer.GetScreenDim().X)
            {
                enemy.Position = new Vector2(pos, 0f);
            }
            else if (pos < SceneRenderer.GetScreenDim().X + SceneRenderer.GetScreenDim().Y)
            {
                enemy.Position = new Vector2(SceneRenderer.GetScreenDim().X, pos - SceneRenderer.GetScreenDim().X);
            }
            else if (pos < SceneRenderer.GetScreenDim().X * 2 + SceneRenderer.GetScreenDim().Y)
            {
                enemy.Position = new Vector2(pos - (SceneRenderer.GetScreenDim().X + SceneRenderer.GetScreenDim().Y), SceneRenderer.GetScreenDim().Y);
            }
            else
            {
                enemy.Position = new Vector2(0f, pos - (SceneRenderer.GetScreenDim().X * 2 + SceneRenderer.GetScreenDim().Y));
            }
            // Uses the same -π/2 offset as FireHandler, so enemy and shooter rotations follow one
            // convention.
            enemy.Rotation = VectorTools.GetAngleFromVector(enemy.Position - m_spr.Position) - (float)Math.PI / 2f;
            m_enemies.Add(new SineModulatedSprite(enemy, 200, enemy.WidthScale * .7f, enemy.WidthScale, true));
        }


        public override void Draw(TimeTracker gameTime)
        {
            // Relies on InitControlHelpers, which OnRegainFocus calls, having filled
            // m_controlHelpers.
            for (int i = 0; i < m_controlHelpers.Count; ++i)
            {
                m_controlHelpers[i].Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.defaultText, m_controlHelperText, m_controlHelpers.Last().Position + new Vector2(50, -20f), Color.Black, 1100f);

            m_bg.Draw(gameTime);
            for (int i = 0; i < m_explode.Count; ++i)
            {
                if (!m_explode[i].AnimationComplete)
                {
                    m_explode[i].Draw(gameTime);
                }
            }

            // Life icons only appear when both Game1.PreTimer and Game1.ModeTimer are not
            // positive, which matches when Update actually takes a life.
            if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
            {
                // The fading icon is hidden once the last life is gone.
                if (m_lostLife != null && m_lives.Count > 0)
                {
                    m_lostLife.Draw(gameTime);
                }
                for (int a = 0; a < m_lives.Count; ++a)
                {
                    m_lives[a].Draw(gameTime);
                }
            }
            if (m_bShooting)
            {
                m_spr.Draw(gameTime);
            }
            else
            {
                m_sprNoShoot.Draw(gameTime);
            }
            for (int a = 0; a < m_bullets.Count; ++a)
            {
                m_bullets[a].Draw(gameTime);
            }
            for (int a = 0; a < m_enemies.Count; ++a)
            {
                m_enemies[a].Draw(gameTime);
            }

            SceneRenderer.DrawString(fonts.defaultText, m_scoreString, new Vector2(200f, 40f), Color.Black, 1100f);
        }

        void FireHandler(Vector2 v, TimeTracker gameTime)
        {
            // Converts the stick direction into the sprite's rotation by subtracting π/2, and adds
            // 2π to negative results. For example, an angle of π/4 becomes -π/4 + 2π = 7π/4.
            m_fTargetAngle = VectorTools.GetAngleFromVector(v) - (float)Math.PI / 2f;
            if (m_fTargetAngle < 0)
            {
                m_fTargetAngle += (float)Math.PI * 2f;
            }
            // Fires at most once per BULLET_RATE ms of continuous aiming. Update counts the timer
            // down.
            if (m_iBulletSpawnTimer <= 0)
            {
                m_iBulletSpawnTimer = BULLET_RATE;
                SpawnBullet();
            }
            m_bShooting = true;
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            Vector2 stick = GameControls.GetStick();
            // Y is negated before the aim angle is taken from the vector.
            stick.Y = -stick.Y;
            // A 0.3 dead zone. Below it, the animation rewinds and the shot timer is held at
            // BULLET_RATE, so after aiming resumes the first shot comes only once a full 300 ms
            // has passed.
            if (stick.Length() > .3f)
            {
                FireHandler(stick, gameTime);
            }
            else
            {
                m_spr.Timer = 0;
                m_iBulletSpawnTimer = BULLET_RATE;
                m_bShooting = false;
            }
            // Opens the pause menu if the active controller is disconnected or Start is pressed.
            if (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                new PauseScreen();
            }

        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            // The helpers are rebuilt on every return of focus.
            InitControlHelpers();
            if (applicatorInfo.Equals("Exit"))
            {
                // "Exit" from the pause menu closes this game with an empty string. "ExitForced"
                // closes it and passes "Exit" down, so a screen beneath that handles "Exit" as
                // BlankScreen does will close too.
                Game1.PopScreen("");
            }
            if (applicatorInfo.Equals("ExitForced"))
            {
                Game1.PopScreen("Exit");
            }
            if (applicatorInfo.Equals("Kill"))
            {
                // Emptying the lives makes the next Update end the round.
                m_lives.Clear();
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            
            m_sprNoShoot.Update(gameTime);
            int a;
            for (a = 0; a < m_explode.Count; ++a)
            {
                if (!m_explode[a].AnimationComplete)
                {
                    m_explode[a].Update(gameTime);
                }
            }
            if (m_lostLife != null && m_lostLife.Alpha > 0)
            {
                // Alpha drops by 2 per second (from 1 it is gone in 0.5 s) and is clamped at 0.
                // Width grows 300 per second and rotation 3 per second.
                m_lostLife.Alpha -= gameTime.FractionOfSecond * 2;
                if (m_lostLife.Alpha < 0)
                {
                    m_lostLife.Alpha = 0;
                }
                m_lostLife.WidthScale += gameTime.FractionOfSecond * 300f;
                m_lostLife.Rotation += gameTime.FractionOfSecond * 3f;
            }
            m_spr.Update(gameTime);
            // Rotation snaps straight to the target, with no easing.
            if (m_fTargetAngle != m_spr.Rotation)
            {
                m_spr.Rotation = m_fTargetAngle;
                if (m_spr.Rotation > Math.PI * 2)
                {
                    m_spr.Rotation -= (float)Math.PI * 2;
                }
                m_sprNoShoot.Sprite.Rotation = m_spr.Rotation;
            }

            // BEGIN: Spawn Handling
            if (m_iBulletSpawnTimer > 0)
            {
                // The bullet timer stops at or below zero and waits for FireHandler or the
                // dead-zone branch to reset it.
                m_iBulletSpawnTimer -= gameTime.ElapsedMilli;
            }
            m_iEnemySpawnTimer -= gameTime.ElapsedMilli;
            // Once below zero, the next interval is read at the current difficulty, and the
            // overshoot is not carried over.
            if (m_iEnemySpawnTimer < 0)
            {
                m_iEnemySpawnTimer = GetNextSpawnTime(Game1.Difficulty);
                SpawnEnemy();
            }
            // END: Spawn Handling

            // BEGIN: Update Entities
            int b,c,d;
            // Iterates backwards so that RemoveAt does not skip the following enemy.
            for (b = m_enemies.Count - 1; b >= 0; --b)
            {
                m_enemies[b].Update(gameTime);
                // GetVectorBetween points from the shooter to the enemy, and the negated speed
                // moves the enemy toward the shooter. At difficulty 10 or below that is 100 per
                // second.
                m_enemies[b].Sprite.Position += gameTime.FractionOfSecond * -GetEnemySpeed(Game1.Difficulty) * GetVectorBetween(m_enemies[b].Sprite.Position, m_spr.Position);
                Vector2 vectorBetween = m_enemies[b].Sprite.Position - m_spr.Position;
                // A hit happens when the centres are closer than half the enemy's width plus a
                // quarter of the shooter's width.
                if (vectorBetween.Length() < m_enemies[b].Sprite.WidthScale / 2 + m_spr.WidthScale / 4f)
                {
                    m_enemies.RemoveAt(b);
                    SoundManager.AddSoundToPlay(m_deathSound, 0.7f, 0.4f);
                    // With lives left, a hit shows a hurt particle only if more than one life
                    // remains. It then costs a life in normal play, 10 points while ModeTimer
                    // runs, or nothing in practice. Every enemy is then cleared, and the break is
                    // required because index b no longer fits the emptied list. With no lives
                    // left, only the touching enemy is removed.
                    if (m_lives.Count > 0)
                    {
                        if (m_lives.Count > 1)
                        {
                            GameControls.GenerateHurtParticle();
                        }

                        if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
                        {
                            // The removed icon is kept in m_lostLife so Update can animate its
                            // fade.
                            m_lostLife = m_lives.Last();
                            m_lives.Remove(m_lives.Last());
                        }
                        else if(Game1.PreTimer <= 0)
                        {
                            AddScore(-10);
                        }
                        m_enemies.Clear();
                        break;
                    }
                }
            }

            // Bullets move outward at BULLET_SPEED along the shooter-to-bullet direction and are
            // dropped once they leave the screen rectangle.
            for (c = m_bullets.Count - 1; c >= 0; --c)
            {
                m_bullets[c].Position += gameTime.FractionOfSecond * BULLET_SPEED * GetVectorBetween(m_bullets[c].Position, m_spr.Position);
                if (m_bullets[c].Position.X < 0 || m_bullets[c].Position.X > SceneRenderer.GetScreenDim().X || m_bullets[c].Position.Y < 0 || m_bullets[c].Position.Y > SceneRenderer.GetScreenDim().Y)
                {
                    m_bullets.RemoveAt(c);
                    continue;
                }
                for (d = m_enemies.Count - 1; d >= 0; --d)
                {
                    Vector2 vectorBetween = m_bullets[c].Position - m_enemies[d].Sprite.Position;
                    if (vectorBetween.Length() < m_enemies[d].Sprite.WidthScale / 2 + m_bullets[c].WidthScale / 4f)
                    {
                        // The splat particle takes a random image from m_SplatImgs and the enemy's
                        // colour, position, depth and width.
                        ParticleManager.GetParticle().Initialize(m_SplatImgs[(int)SceneRenderer.GetRand(0, m_SplatImgs.Count)],
                            m_enemies[d].Sprite.Position, m_enemies[d].Sprite.Depth, 1500,
                             default(Vector2), true, m_enemies[d].Sprite.Color, m_enemies[d].Sprite.Color, m_enemies[d].Width, m_enemies[d].Width, false, default(Vector2));

                        // There is only one explosion sprite, so each kill restarts it at the new
                        // spot and cuts off any explosion still playing.
                        m_explode[0].Color = m_enemies[d].Sprite.Color;
                        m_explode[0].Position = m_enemies[d].Sprite.Position;
                        m_explode[0].Timer = 0;
                        m_explode[0].Rotation = SceneRenderer.GetRand(0f, (float)Math.PI * 2f);
                        m_enemies.RemoveAt(d);
                        SoundManager.AddSoundToPlay(m_deathSound, 0.7f, 0f);
                        // After this removal m_bullets[c] no longer refers to this bullet, so the
                        // break stops it being tested against further enemies.
                        m_bullets.RemoveAt(c);
                        AddScore(1);
                        break;
                    }
                }
            }
            
            // END: Update Entities
            if (m_lives.Count == 0)
            {
                Game1.EndRound();
            }
        }
    }
}
