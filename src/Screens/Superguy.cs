/*
 * A dodging minigame: the player steers a sprite with the stick while orbs appear at random spots
 * above the top edge and fall. Each Update adds time-based score, reads the game speed from
 * Game1.Difficulty, keeps the player on screen, spawns and moves orbs, and takes a life on
 * contact, ending the round when none remain. HandleInput moves the player and opens the pause
 * screen; Draw renders the HUD, background, blinking player and orbs. InitControlHelpers must run
 * before the first Draw, because the constructor leaves m_controlHelpers null and Draw reads it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Collections.Generic;

using MultiTaskWindows1;
using Renderer;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace Screens {
    /// <summary>
    /// A screen where the player dodges orbs falling from the top of the screen.
    /// </summary>
    public class Superguy : Screen {
        /// <summary>
        /// Player speed per second at full stick deflection, before the game speed factor.
        /// </summary>
        const float CHAR_SPEED = 1000f;
        /// <summary>
        /// Milliseconds between orb spawns at game speed 1; Update divides it by the current speed.
        /// </summary>
        const int ORB_SPAWN_TIME = 700;
        const int ORB_SPEED = 500;
        const int NUM_LIVES = 3;
        /// <summary>
        /// Milliseconds the player cannot be hit after a hit, shown as blinking.
        /// </summary>
        const int BLINK_TIME = 2000;
        RenderSprite m_bg;
        RenderSprite m_spr;
        List<RenderSprite> m_orbs;
        List<SpriteImage> m_orbImgs; //For randomness stuff
        int m_iOrbSpawnTimer;
        float m_fGameSpeed;
        float m_fScore;
        string m_scoreString;
        List<RenderSprite> m_lives;
        /// <summary>
        /// The most recently removed life icon, which Update fades, grows and spins after a hit.
        /// </summary>
        RenderSprite m_lostLife;
        int m_iBlinkTime;
        NumericTranslator m_GameSpeeds;
        SoundEffect m_hurtSound;
        List<RenderSprite> m_controlHelpers;
        string m_controlHelperText;
        Vector2 m_vGoalPoint;

        /// <summary>
        /// Score changes are ignored in practice. A gain is reported to Game1 before it is applied,
        /// and a loss is capped at the current score so the score never drops below zero: with
        /// score 4 and f = -10, f becomes -4 and the score becomes 0. Game1.Score receives the same
        /// capped change.
        /// </summary>
        private void AddScore( float f ) {
            if (Game1.PreTimer > 0) {
                //If it's a practice round, we DO NOT WANT TO ADD TO THE SCORE
                return;
            }
            if (f > 0) {
                Game1.RespondScoreChange(m_fScore, m_fScore+f);
            } else {
                f = -Math.Min(-f, m_fScore);
            }
            Game1.Score+=f;
            m_fScore += f;
            m_scoreString = "Score: " + (int)m_fScore;
        }

        public void SetGameSpeed(float difficulty) {
            m_fGameSpeed = m_GameSpeeds.GetVal(difficulty);
        }

        public Superguy() : base(false, false, false) {
            // Difficulty-to-speed points: speed 0.25 at difficulty 0, 0.5 at both 10 and 15, 1.3
            // at 50 and 2 at 120.
            m_GameSpeeds = new NumericTranslator();
            m_GameSpeeds.AddVal(0f, 0.25f);
            m_GameSpeeds.AddVal(10f, 0.5f);
            m_GameSpeeds.AddVal(15f, 0.5f);
            m_GameSpeeds.AddVal(50f, 1.3f);
            m_GameSpeeds.AddVal(120f, 2f);
            m_fScore = 0f;
            // The practice label stays until AddScore first runs outside practice.
            if (Game1.PreTimer > 0) {
                m_scoreString = "Practice Mode";
            } else {
                m_scoreString = "Score: 0";
            }
            m_bg = SpriteManager.GetSprite("images/games/superguyBg", SceneRenderer.GetScreenDim()/2f, 0);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            // The player starts centered horizontally, 90 units above the bottom edge.
            m_spr = SpriteManager.GetSprite("images/games/superguySprites", new Rectangle(0,0,48,128), SceneRenderer.GetScreenDim()/2f+new Vector2(0, SceneRenderer.GetScreenDim().Y/2f-90), 100f );
            m_orbs = new List<RenderSprite>();
            m_orbImgs = new List<SpriteImage>();
            m_orbImgs.Add(SpriteManager.GetImage("images/games/superguySprites", new Rectangle(130,  0, 126, 126)));
            m_orbImgs.Add(SpriteManager.GetImage("images/games/superguySprites", new Rectangle(  0,130, 126, 126)));
            m_orbImgs.Add(SpriteManager.GetImage("images/games/superguySprites", new Rectangle(130,130, 126, 126)));
            m_fGameSpeed = 1f;
            m_iOrbSpawnTimer = ORB_SPAWN_TIME;
            m_lives = new List<RenderSprite>();
            for (int i = 0; i < NUM_LIVES; i++) {
                // Life icons reuse the player image at width 30, placed 50 apart starting at x =
                // 50.
                m_lives.Add(new RenderSprite(m_spr.GetSpriteImage(), new Vector2(50,50), 1000f));
                m_lives[i].WidthScale = 30;
                m_lives[i].Position = new Vector2(50 + 50*i, 50);
            }
            m_iBlinkTime = 0;
            m_hurtSound = SoundManager.GetSoundEffect("sounds/flierCrash");
            m_vGoalPoint = m_spr.Position;
        }

        public void InitControlHelpers() {
            m_controlHelpers = new List<RenderSprite>();
            Vector2 controlPos = new Vector2(70, 140);
            // The helper icon shows whichever stick GameControls reports as the active one.
            if (GameControls.IsLeft()) {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftStick, 80, controlPos, 2000f));
            } else {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightStick, 80, controlPos, 2000f));
            }
            m_controlHelperText = "Avoid Balls";
        }
        public override void Draw(TimeTracker gameTime) {
            for (int i = 0; i < m_controlHelpers.Count; i++) {
                m_controlHelpers[i].Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.Basic, m_controlHelperText, m_controlHelpers.Last().Position+new Vector2(50, -20), Color.Black, 1100f);
            // Life icons are hidden in practice and while ModeTimer is still positive.
            if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0) {
                if (m_lostLife != null && m_lives.Count > 0) {
                    m_lostLife.Draw(gameTime);
                }
                for (int i = 0; i < m_lives.Count; i++) {
                    m_lives[i].Draw(gameTime);
                }
            }
            m_bg.Draw(gameTime);
            // While invulnerable, the player shows for the first 125 ms of every 250 ms: at 1900
            // ms left, 1900 % 250 = 150, so the player is hidden that frame.
            if (m_iBlinkTime <= 0 || m_iBlinkTime%250 < 125) {
                m_spr.Draw(gameTime);
            }
            for (int i = 0; i < m_orbs.Count; i++) {
                m_orbs[i].Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.Basic, m_scoreString, new Vector2(200, 40), Color.Black, 1100f);
        }
        public override void HandleInput(TimeTracker gameTime) {
            Vector2 stick;
            stick = GameControls.GetStick();
            // Y is negated so that pushing the stick up moves the sprite toward smaller screen Y.
            stick.Y = -stick.Y;
            // Deflections of 0.3 or less are ignored. Otherwise the distance scales with
            // deflection raised to Sensitivity, and the speed factor is at least 0.5: deflection
            // 0.5, sensitivity 2 and game speed 0.25 give 0.25 × 1000 × 0.5 = 125 units per
            // second.
            if (stick.Length() > 0.3f) {
                Vector2 dir = stick;
                dir.Normalize();
                m_spr.Position = m_spr.Position + dir*(float)(Math.Pow(stick.Length(), GameControls.Sensitivity))*CHAR_SPEED*gameTime.FractionOfSecond*Math.Max(0.5f, m_fGameSpeed);
            }
            // A disconnected controller or a Start press both open the pause screen.
            if (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex)) {
                new PauseScreen();
            }
        }
        public override void OnRegainFocus(string applicatorInfo) {
            // Helpers are rebuilt on every return, because the active stick may have changed while
            // another screen was open.
            InitControlHelpers();
            if (applicatorInfo.Equals("Exit")) {
                Game1.PopScreen("");
            }
            if (applicatorInfo.Equals("ExitForced")) {
                Game1.PopScreen("Exit");
            }
            if (applicatorInfo.Equals("Kill")) {
                // Clearing the lives makes the next Update end the round.
                m_lives.Clear();
            }
        }
        public override void Update(TimeTracker gameTime) {
            // The score grows by the game speed each second, so speed 2 gives 2 points per second.
            AddScore(gameTime.FractionOfSecond*m_fGameSpeed);
            SetGameSpeed(Game1.Difficulty);
            // The lost-life icon fades out over half a second while it widens and rotates.
            if (m_lostLife != null && m_lostLife.Alpha > 0) {
                m_lostLife.Alpha -= gameTime.FractionOfSecond*2;
                if (m_lostLife.Alpha < 0) {
                    m_lostLife.Alpha = 0;
                }
                m_lostLife.WidthScale += gameTime.FractionOfSecond*300;
                m_lostLife.Rotation += gameTime.FractionOfSecond*3;
            }
            // Keeps the player at least 50 units inside every screen edge.
            if (m_spr.Position.X < 50) {
                m_spr.Position = new Vector2(50, m_spr.Position.Y);
            } else if (m_spr.Position.X > SceneRenderer.GetScreenDim().X-50) {
                m_spr.Position = new Vector2(SceneRenderer.GetScreenDim().X-50, m_spr.Position.Y);
            }
            if (m_spr.Position.Y < 50) {
                m_spr.Position = new Vector2(m_spr.Position.X, 50);
            } else if (m_spr.Position.Y > SceneRenderer.GetScreenDim().Y-50) {
                m_spr.Position = new Vector2(m_spr.Position.X, SceneRenderer.GetScreenDim().Y-50);
            }
            m_iOrbSpawnTimer -= gameTime.ElapsedMilli;
            if (m_iOrbSpawnTimer < 0) {
                // The next delay shrinks as speed rises: at speed 2 it is 350 ms.
                m_iOrbSpawnTimer = (int)(ORB_SPAWN_TIME / m_fGameSpeed);
                m_orbs.Add(new RenderSprite(m_orbImgs[(int)SceneRenderer.GetRand(0, m_orbImgs.Count)], new Vector2(), 10));
                // The orb's width is randomized between 40 and the image's default width, and the
                // orb starts just above the top edge so it slides into view.
                m_orbs.Last().WidthScale = SceneRenderer.GetRand(40,m_orbs.Last().WidthScale);
                m_orbs.Last().Position = new Vector2(SceneRenderer.GetRand(0, SceneRenderer.GetScreenDim().X), -m_orbs.Last().WidthScale / 2);
            }

            if (m_iBlinkTime > 0) {
                m_iBlinkTime -= gameTime.ElapsedMilli;
            }

            // Iterating backward lets RemoveAt drop orbs without skipping the next one.
            for (int i = m_orbs.Count-1; i >= 0; i--) {
                RenderSprite o = m_orbs[i];
                o.Position += new Vector2(0, m_fGameSpeed*ORB_SPEED*gameTime.FractionOfSecond);
                // Circle test: orb radius plus 60% of the player's half-width, skipped while the
                // player is invulnerable.
                if (m_iBlinkTime <= 0 && (m_orbs[i].Position-m_spr.Position).Length() < m_orbs[i].WidthScale/2 + 0.6f*m_spr.WidthScale/2) {
                    if (m_lives.Count > 0) {
                        SoundManager.AddSoundToPlay(m_hurtSound, 0.7f, 0f, 0);
                        // No hurt particle is generated when the last life is being lost.
                        if (m_lives.Count > 1) {
                            GameControls.GenerateHurtParticle();
                        }
                        // In normal play a life is lost. With ModeTimer still positive outside
                        // practice the hit costs 10 points instead. Practice hits cost nothing but
                        // still start the blink.
                        if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0) {
                            m_lostLife = m_lives.Last();
                            m_lives.RemoveAt(m_lives.Count-1);
                        } else if (Game1.PreTimer <= 0) {
                            AddScore(-10);
                        }
                    }
                    m_iBlinkTime = BLINK_TIME;
                }
                // Orbs are dropped once they are fully below the bottom edge.
                if (m_orbs[i].Position.Y  > SceneRenderer.GetScreenDim().Y+m_orbs[i].WidthScale/2) {
                    m_orbs.RemoveAt(i);
                }
            }
            if (m_lives.Count == 0) {
                Game1.EndRound();
            }
        }
    }
}
