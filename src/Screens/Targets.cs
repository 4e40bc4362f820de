/*
 * Aiming mini-game: the player steers a reticle with a stick, or taps the screen, to clear targets
 * that spawn on a difficulty-based timer and turn red after their own countdown. When a target
 * reaches full glow it flashes the screen, is removed and resets every other target's countdown.
 * The cost depends on the timers: nothing in practice (Game1.PreTimer > 0), ten points in timed
 * mode (Game1.ModeTimer > 0), and otherwise one of three lives. Losing all lives, or receiving
 * "Kill" in OnRegainFocus, makes Update call Game1.EndRound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MultiTaskWindows1;

namespace Screens
{
    public class Targets : Screen
    {
        const int NUM_LIVES = 3;
        const float SPEED = 1000;
        const float TOUCH_LENIENCY = 50;

        List<TargetEnemy> m_enemies;

        RenderSprite m_bg;
        RenderSprite m_spr;

        int m_iSpawnTimer;

        List<SpriteImage> m_images;
        List<SpriteImage> m_imagesRed;

        RenderSprite m_damage;
        float m_fScore;
        string m_scoreString;

        List<RenderSprite> m_lives;
        RenderSprite m_lostLife;

        NumericTranslator m_SpawnSpeed;

        SoundEffect m_targetHit;
        SoundEffect m_Hurt;

        List<RenderSprite> m_controlHelpers;
        string m_controlHelperText;

        private void AddScore(float f)
        {
            // Scores are not kept during practice.
            if (Game1.PreTimer > 0)
            {
                return;
            }

            if (f > 0)
            {
                // Gains are reported with the old and new totals before they are applied.
                Game1.RespondScoreChange(m_fScore, m_fScore + f);
            }
            else
            {
                // Losses are clamped so the score never goes below zero: with 4 points, a loss of
                // 10 becomes -4.
                f = -Math.Min(-f, m_fScore);
            }

            // Game1.Score receives the same clamped change as this screen's own score.
            Game1.Score += f;
            m_fScore += f;
            m_scoreString = "Score: " + (int)m_fScore;
        }

        /// <summary>
        /// Returns the milliseconds until the next spawn. Below difficulty 30 the values are fixed
        /// steps; from 30 on it is 1.3 × max(500, 1200·30/difficulty). For example, difficulty 60
        /// gives 1.3 × 600 = 780 ms, and anything from 72 up hits the floor of 650 ms.
        /// </summary>
        private int GetSpawnTime(float difficulty)
        {
            if (difficulty < 10)
            {
                return 3899;
            }else if(difficulty < 20)
            {
                return 2599;
            }
            else if (difficulty < 30)
            {
                return 1559;
            }
            else
            {
                return (int)(1.3f*Math.Max(500, (int)(1200 * (30 / difficulty))));
            }
        }

        public Targets()
            : base(false, false, false)
        {
            m_SpawnSpeed = new NumericTranslator();
            m_SpawnSpeed.AddVal(0, 5000);
            m_SpawnSpeed.AddVal(10, 5000);
            m_SpawnSpeed.AddVal(20, 4000);
            m_SpawnSpeed.AddVal(30, 2300);
            m_SpawnSpeed.AddVal(40, 1500);
            m_SpawnSpeed.AddVal(60, 1400);
            m_SpawnSpeed.AddVal(120, 1200);

            m_fScore = 0;
            // The label is chosen once here, and AddScore replaces it with the score on the first
            // change outside practice.
            if (Game1.PreTimer > 0)
            {
                m_scoreString = "Practice Mode";
            }
            else
            {
                m_scoreString = "Score: 0";
            }

            // The reticle starts at the screen centre.
            m_spr = SpriteManager.GetSprite("images/games/targetSprites", new Rectangle(98, 134, 53, 53),
                SceneRenderer.GetScreenDim()/2, 100);
            m_spr.BlendAdditive = true;

            m_bg = SpriteManager.GetSprite("images/games/targetBg",
                SceneRenderer.GetCameraPosition(), 0);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();

            m_damage = SpriteManager.GetSprite("images/whitesquare", SceneRenderer.GetCameraPosition(), 1000f);
            m_damage.SurfaceScale = SceneRenderer.GetScreenDim();
            m_damage.Color = Color.Red;

            m_enemies = new List<TargetEnemy>();
            // The first target appears about one second after the screen opens.
            m_iSpawnTimer = 1000;

            m_images = new List<SpriteImage>();
            m_images.Add(SpriteManager.GetImage("images/games/targetSprites", new Rectangle(0, 0, 73, 59)));
            m_images.Add(SpriteManager.GetImage("images/games/targetSprites", new Rectangle(0, 188, 95, 69)));
            m_images.Add(SpriteManager.GetImage("images/games/targetSprites", new Rectangle(85, 0, 65, 62)));
            m_images.Add(SpriteManager.GetImage("images/games/targetSprites", new Rectangle(150, 0, 106, 125)));

            // Parallel to m_images: Update uses one random index for both lists. Entry i here must
            // be the red version of entry i there, and the two lists must have the same count.
            m_imagesRed = new List<SpriteImage>();
            m_imagesRed.Add(SpriteManager.GetImage("images/games/targetSprites", new Rectangle(0, 59, 73, 59)));
            m_imagesRed.Add(SpriteManager.GetImage("images/games/targetSprites", new Rectangle(0, 119, 95, 69)));
            m_imagesRed.Add(SpriteManager.GetImage("images/games/targetSprites", new Rectangle(85, 62, 65, 62)));
            m_imagesRed.Add(SpriteManager.GetImage("images/games/targetSprites", new Rectangle(150, 125, 106, 125)));

            m_lives = new List<RenderSprite>();
            for (int i = 0; i < NUM_LIVES; i++)
            {
                m_lives.Add(SpriteManager.GetSprite("images/games/targetSprites", new Rectangle(98, 206, 50, 50),
                    new Vector2(50, 50), 1000f));
                m_lives[i].WidthScale = 50;
                // Life icons sit 50 px apart starting at (50, 50). Update removes them from the
                // end, so the rightmost one goes first.
                m_lives[i].Position = new Vector2(50 + 50 * i, 50);
            }

            m_targetHit = SoundManager.GetSoundEffect("sounds/targetHit");
            m_Hurt = SoundManager.GetSoundEffect("sounds/targetHurt");
        }

        /// <summary>
        /// Draw reads m_controlHelpers, which is only created here, and OnRegainFocus calls this
        /// each time, so the stick shown follows the current IsLeft setting.
        /// </summary>
        public void InitControlHelpers()
        {
            m_controlHelpers = new List<RenderSprite>();
            Vector2 v = new Vector2(70, 140);

            if (GameControls.IsLeft())
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftStick, 80f, v, 2000));
            }
            else
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightStick, 80f, v, 2000));
            }

            m_controlHelperText = "Aim";
        }

        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_controlHelpers.Count; i++)
            {
                m_controlHelpers[i].Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.courierNewLarge, m_controlHelperText, m_controlHelpers.Last().Position + new Vector2(50, -20), Color.Black, 1100);

            // Lives appear only in normal mode, when neither the practice timer nor the mode timer
            // is running.
            if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
            {
                // The last lost icon keeps animating only while at least one life remains.
                if (m_lostLife != null && m_lives.Count > 0)
                {
                    m_lostLife.Draw(gameTime);
                }
                for (int i = 0; i < m_lives.Count; i++)
                {
                    m_lives[i].Draw(gameTime);
                }
            }
            m_damage.Draw(gameTime);
            m_spr.Draw(gameTime);
            for (int i = 0; i < m_enemies.Count; i++)
            {
                m_enemies[i].Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.courierNewLarge, m_scoreString, new Vector2(200, 40), Color.Black, 1100);
            m_bg.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            Vector2 stick = GameControls.GetStick();
            
            // Stick input under 0.3 is ignored as a dead zone.
            if (stick.Length() > 0.3f)
            {
                // flip y axis
                stick.Y = -stick.Y;

                // Direction comes from the normalised stick, and speed from its length raised to
                // GameControls.Sensitivity. With length 0.5 and sensitivity 2, the reticle moves
                // 1000 × 0.25 = 250 px per second.
                Vector2 velocity = stick;
                velocity.Normalize();
                m_spr.Position += (SPEED) * velocity *
                    (float)Math.Pow(stick.Length(), GameControls.Sensitivity) * gameTime.FractionOfSecond;
                
                // The reticle is kept at least 50 px inside each screen edge.
                if (m_spr.Position.X < 50)
                {
                    m_spr.Position = new Vector2(50, m_spr.Position.Y);
                }
                else if (m_spr.Position.X > SceneRenderer.GetScreenDim().X - 50)
                {
                    m_spr.Position = new Vector2(SceneRenderer.GetScreenDim().X - 50, m_spr.Position.Y);
                }

                if (m_spr.Position.Y < 50)
                {
                    m_spr.Position = new Vector2(m_spr.Position.X, 50);
                }
                else if (m_spr.Position.Y > SceneRenderer.GetScreenDim().Y - 50)
                {
                    m_spr.Position = new Vector2(m_spr.Position.X, SceneRenderer.GetScreenDim().Y - 50);
                }
            }

            List<Vector2> touch = GameControls.GetTouchPoints();
            for (int j = 0; j < touch.Count; j++)
            {
                // Iterating backwards lets RemoveAt run without skipping the next target. One
                // touch clears every target within half the glow width plus 50 px.
                for (int i = m_enemies.Count - 1; i >= 0; i--)
                {
                    if ((m_enemies[i].Sprite.Position - touch[j]).Length() < m_enemies[i].Sprite.WidthScale / 2 + TOUCH_LENIENCY)
                    {
                        m_enemies.RemoveAt(i);
                        AddScore(1);

                        SoundManager.AddSoundToPlay(m_targetHit, 0.7f, SceneRenderer.GetRand(-0.2f, 0.2f), 0);
                    }
                }
            }

            // A disconnected controller, or a start press on the active controller, creates a
            // PauseScreen.
            if (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                new PauseScreen();
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            InitControlHelpers();
            // "Exit" and "ExitForced" pass the close on to the screen below, with "ExitForced"
            // becoming "Exit" for the next level. "Kill" empties the lives so the next Update ends
            // the round.
            if (applicatorInfo.Equals("Exit"))
            {
                Game1.PopScreen("");
            }
            if (applicatorInfo.Equals("ExitForced"))
            {
                Game1.PopScreen("Exit");
            }
            if (applicatorInfo.Equals("Kill"))
            {
                m_lives.Clear();
            }
        }

        public override void Update(TimeTracker gameTime)
        {

            if (m_damage.Alpha > 0)
            {
                // The red flash fades at two alpha per second, so the 0.8 set on damage is gone
                // after 0.4 s.
                m_damage.Alpha -= gameTime.FractionOfSecond * 2;
                if (m_damage.Alpha < 0)
                {
                    m_damage.Alpha = 0;
                }
            }
            m_iSpawnTimer -= gameTime.ElapsedMilli;
            if (m_iSpawnTimer < 0)
            {
                m_iSpawnTimer = GetSpawnTime(Game1.Difficulty);
                // The truncated random value indexes both image lists, keeping the normal and red
                // images of one target matched.
                int choice = (int)SceneRenderer.GetRand(0, m_images.Count);
                RenderSprite spr = new RenderSprite(m_images[choice], new Vector2(), 10);

                m_enemies.Add(new TargetEnemy(spr, new RenderSprite(m_imagesRed[choice], new Vector2(), 15), Game1.Difficulty));
            }

            if (m_lostLife != null && m_lostLife.Alpha > 0)
            {
                m_lostLife.Alpha -= gameTime.FractionOfSecond * 2;
                if (m_lostLife.Alpha < 0)
                {
                    m_lostLife.Alpha = 0;
                }
                // While it fades, the lost-life icon grows 300 px and turns 3 radians per second.
                m_lostLife.WidthScale += gameTime.FractionOfSecond * 300;
                m_lostLife.Rotation += gameTime.FractionOfSecond * 3;
            }

            // Iterates backwards so removals do not shift targets that have not been visited yet.
            for (int i = m_enemies.Count - 1; i >= 0; i--)
            {
                m_enemies[i].Update(gameTime);
                if (m_enemies[i].ShouldDamage())
                {
                    m_damage.Alpha = 0.8f;
                    m_enemies.RemoveAt(i);
                    if (m_lives.Count > 0)
                    {
                        SoundManager.AddSoundToPlay(m_Hurt, 0.6f, 0f, 0);
                        // Only normal mode takes a life, and timed mode takes ten points instead.
                        // Practice only plays the sound and shows the flash.
                        if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
                        {
                            m_lostLife = m_lives.Last();
                            m_lives.RemoveAt(m_lives.Count - 1);
                        }
                        else if (Game1.PreTimer <= 0)
                        {
                            AddScore(-10);
                        }
                    }
                    // All remaining targets restart their countdowns and the loop stops. At most
                    // one target does damage per frame, and reticle hits are skipped for the rest
                    // of that frame.
                    for (int j = 0; j < m_enemies.Count; j++)
                    {
                        m_enemies[j].Reset();
                    }
                    break;
                }
                // A reticle hit needs the centres to be within half the glow width, with no touch
                // leniency.
                if ((m_enemies[i].Sprite.Position - m_spr.Position).Length() < m_enemies[i].Sprite.WidthScale / 2)
                {
                    m_enemies.RemoveAt(i);
                    AddScore(1);
                    SoundManager.AddSoundToPlay(m_targetHit, 0.7f, SceneRenderer.GetRand(-0.2f, 0.2f), 0);
                }
            }

            // This is checked every frame, so lives emptied by "Kill" also end the round here.
            if (m_lives.Count == 0)
            {
                Game1.EndRound();
            }
            
        }
    }
}
