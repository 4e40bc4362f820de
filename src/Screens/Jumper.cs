/*
 * Runs a side-scrolling jump game in which rooftops scroll left under a player sprite that stays
 * at a fixed X, falls under gravity, lands on roofs or fails by hitting a wall. HandleInput starts
 * a jump and sets a hold timer, and Update reads that timer to suspend gravity before it
 * integrates motion, tests collisions, recycles buildings and clouds, and handles scoring, respawn
 * and lives. The shared state is m_vVel, m_iJumpTimer, m_bOnGround, m_bFail and m_iBlinkTimer.
 * Draw reads m_controlHelpers, which only InitControlHelpers creates, so that method must run
 * before the first Draw. When the lives list becomes empty, Update calls Game1.EndRound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MultiTaskWindows1;

namespace Screens
{
    /// <summary>
    /// A microgame where you jump over buildings. Basically a dumbed down version of Canabalt.
    /// </summary>
    public class Jumper : Screen
    {
        const float GRAVITY = 800;
        /// <summary>
        /// Hold time in milliseconds, counted down by ElapsedMilli in HandleInput; while it is
        /// positive Update applies no gravity, so holding keeps the player rising at JUMP_SPEED.
        /// </summary>
        const int MAX_HOLD_TIME = 200;
        const float JUMP_SPEED = 400;
        const float BUILDING_SPEED = 400;
        const int NUM_LIVES = 3;
        /// <summary>
        /// Base milliseconds between footstep sounds, divided by the speed scaler in Update: at a
        /// scaler of 2 the interval becomes 100.
        /// </summary>
        const int WALK_WAIT = 200;
        /// <summary>
        /// Respawn blink length in milliseconds; Draw shows the sprite during 50 ms of every 100 ms
        /// while the blink runs.
        /// </summary>
        const int BLINK_TIME = 500; // ms.

        /// <summary>
        /// Multiplies gravity, player motion and building scroll, but not cloud scroll.
        /// </summary>
        const float SECONDARYSCALER = 1.5f;

        AnimatedRenderSprite m_spr;
        RenderSprite m_bg;
        List<RenderSprite> m_buildings;
        List<RenderSprite> m_clouds;
        /// <summary>
        /// Parallel to m_clouds: index i is the speed of cloud i, so both lists must be replaced at
        /// the same index.
        /// </summary>
        List<float> m_cloudSpeeds;
        List<SpriteImage> m_cloudImgs;

        /// <summary>
        /// Overwritten at the start of every Update from m_GameSpeeds, and it scales building and
        /// cloud scroll, score gain and footstep rate.
        /// </summary>
        float m_fSpeedScaler;
        int m_iJumpTimer;
        Vector2 m_vVel;
        bool m_bOnGround;
        bool m_bFail;

        /// <summary>
        /// Player collision box, matching the 50x63 animation frame; all roof and wall tests use it
        /// instead of the sprite's own size.
        /// </summary>
        Vector2 m_vScale;

        List<RenderSprite> m_lives;

        Microsoft.Xna.Framework.Audio.SoundEffect m_jump;
        Microsoft.Xna.Framework.Audio.SoundEffect m_hitWall;
        Microsoft.Xna.Framework.Audio.SoundEffect m_respawn;
        Microsoft.Xna.Framework.Audio.SoundEffect m_walk;

        /// <summary>
        /// Alternates between 1 and -1 to give footsteps pitches of +0.5 and -0.5; being static, it
        /// carries over between Jumper instances.
        /// </summary>
        static int m_iPitchMode = 1;
        int m_iWalkSoundTimer;

        /// <summary>
        /// The life icon removed last, kept so Update can fade, grow and spin it and Draw can show
        /// it.
        /// </summary>
        RenderSprite m_lostLife;

        float m_fScore;
        string m_scoreString;

        /// <summary>
        /// Zero means no respawn is in progress; while it is positive Update holds the player in
        /// place and Draw blinks it.
        /// </summary>
        int m_iBlinkTimer;

        NumericTranslator m_GameSpeeds;

        NumericTranslator m_BuildingSpacing;

        // Control helpers
        List<RenderSprite> m_controlHelpers;
        string m_controlHelperText;

        // Add score
        void AddScore(float f)
        {
            // When PreTimer is positive the game is in practice mode and the score never changes.
            if (MultiTaskWindows1.Game1.PreTimer > 0)
            {
                return;
            }

            if (f > 0)
            {
                // Only gains are reported to Game1.
                Game1.RespondScoreChange(m_fScore, m_fScore + f);
            }
            else
            {
                // Clamps a loss so the score never goes below zero: with a score of 4 and f = -10,
                // f becomes -min(10, 4) = -4.
                f = -Math.Min(-f, m_fScore);
            }

            MultiTaskWindows1.Game1.Score += f;

            m_fScore += f;
            // The cast truncates, so 12.9 points display as "Score: 12".
            m_scoreString = "Score: " + (int)m_fScore;
        }

        void UpdateSpeed(float difficulty)
        {
            m_fSpeedScaler = m_GameSpeeds.GetVal(difficulty);
        }

        // Called to actually SET the building data, but requires having a prior position to place the building next to.
        // New sprite should have a null position for quicker operation.
        void GenerateBuilding(float difficulty, RenderSprite spr)
        {
            // Random width 650 to 1500 and height 90 to 200.
            spr.SurfaceScale = new Vector2(SceneRenderer.GetRand(650, 1500), SceneRenderer.GetRand(90, 200));
            // Needs a non-empty m_buildings whose last entry is already placed, which is why
            // Update removes the recycled sprite before this call and appends it after.
            float lastRight = m_buildings.Last().Position.X + m_buildings.Last().SurfaceScale.X / 2;
            // The gap is the spacing value times a random 0.7 to 1, and the Y places the bottom
            // edge at the screen bottom: with lastRight 1000, width 800, spacing 80 and a factor
            // of 0.8, the center X is 1000 + 400 + 64 = 1464.
            spr.Position = new Vector2(lastRight + spr.SurfaceScale.X / 2 + m_BuildingSpacing.GetVal(difficulty) * SceneRenderer.GetRand(0.7f, 1f), SceneRenderer.GetScreenDim().Y - (spr.SurfaceScale.Y / 2));
        }

        /// Jumper constructor.
        public Jumper()
            : base(false, false, false)
        {
            // Generate translators
            m_GameSpeeds = new NumericTranslator();
            // Difficulty-to-speed points; the 10 and 15 entries give the same speed of 0.5.
            m_GameSpeeds.AddVal(0, 0.25f);
            m_GameSpeeds.AddVal(10, 0.5f);
            m_GameSpeeds.AddVal(15, 0.5f);
            m_GameSpeeds.AddVal(40, 1f);
            m_GameSpeeds.AddVal(120, 2);

            m_BuildingSpacing = new NumericTranslator();
            m_BuildingSpacing.AddVal(0, 80);
            m_BuildingSpacing.AddVal(20, 80); // Basically just a cheap way to get 0-20 to be 80.
            m_BuildingSpacing.AddVal(120, 600);

            m_fScore = 0;
            // Practice mode shows a label instead of a score because AddScore ignores every change
            // while PreTimer is positive.
            if (MultiTaskWindows1.Game1.PreTimer > 0)
            {
                m_scoreString = "Practice Mode";
            }
            else
            {
                m_scoreString = "Score: 0";
            }
            m_iBlinkTimer = 0;
            m_spr = new AnimatedRenderSprite("images/games/jumperSprites", 0.08f, true, new Rectangle(0, 0, 50, 63), 2, 2, 1000);
            m_spr.Position = new Vector2(60, 300);
            m_vScale = new Vector2(50, 63);

            m_bg = SpriteManager.GetSprite("images/games/jumperBg", SceneRenderer.GetCameraPosition(), 0);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();

            m_vVel = new Vector2();
            m_bOnGround = false;

            // Generate initial buildings

            m_buildings = new List<RenderSprite>();
            RenderSprite building = SpriteManager.GetSprite("images/games/jumperSprites", new Rectangle(253, 0, 1, 164), new Vector2(), 100);
            building.SurfaceScale = new Vector2(SceneRenderer.GetRand(600, 1000), SceneRenderer.GetRand(90, 200));
            // The left edge sits at -200 and the width is at least 600, so the roof spans X = 60
            // and the player, who starts at (60, 300), falls onto it.
            building.Position = new Vector2(-200 + building.SurfaceScale.X / 2, SceneRenderer.GetScreenDim().Y - (building.SurfaceScale.Y / 2));
            m_buildings.Add(building);
            // Chains four more buildings as GenerateBuilding does, but with widths of 500 to 1000.
            for (int i = 0; i < 4; i++)
            {
                building = SpriteManager.GetSprite("images/games/jumperSprites", new Rectangle(253, 0, 1, 164), new Vector2(), 100);
                building.SurfaceScale = new Vector2(SceneRenderer.GetRand(500, 1000), SceneRenderer.GetRand(90, 200));
                float lastRight = m_buildings.Last().Position.X + m_buildings.Last().SurfaceScale.X / 2;
                building.Position = new Vector2(lastRight + building.SurfaceScale.X / 2 + this.m_BuildingSpacing.GetVal(Game1.Difficulty) * SceneRenderer.GetRand(0.7f, 1f), SceneRenderer.GetScreenDim().Y - (building.SurfaceScale.Y / 2));
                m_buildings.Add(building);
            }

          
            // Generate clouds
            m_cloudImgs = new List<SpriteImage>();
            m_cloudImgs.Add(SpriteManager.GetImage("images/games/jumperSprites", new Rectangle(107, 4, 133, 74)));
            m_cloudImgs.Add(SpriteManager.GetImage("images/games/jumperSprites", new Rectangle(109, 77, 118, 68)));
            m_cloudImgs.Add(SpriteManager.GetImage("images/games/jumperSprites", new Rectangle(0, 153, 210, 104)));
            
            m_clouds = new List<RenderSprite>();
            m_cloudSpeeds = new List<float>();
            for (int i = 0; i < 4; i++)
            {
                // A random image from the three cloud images, a random position in the top 500
                // pixels and a random depth from 1 to 5.
                m_clouds.Add(new RenderSprite(m_cloudImgs[(int)SceneRenderer.GetRand(0, m_cloudImgs.Count)], new Vector2(SceneRenderer.GetRand(0, SceneRenderer.GetScreenDim().X), SceneRenderer.GetRand(0, 500)), SceneRenderer.GetRand(1, 5)));
                m_clouds.Last().Alpha = SceneRenderer.GetRand(0.1f, 0.4f);
                m_cloudSpeeds.Add(SceneRenderer.GetRand(100, 400));
                m_clouds.Last().WidthScale = SceneRenderer.GetRand(40, 500);
                m_clouds.Last().BlendAdditive = true;
            }

            // Generate lives display

            m_lives = new List<RenderSprite>();

            for (int i = 0; i < NUM_LIVES; i ++)
            {
                // Life icons reuse the player's sprite image and are spaced 50 apart starting at X
                // = 50.
                m_lives.Add(new RenderSprite(m_spr.GetRenderSprite().GetSpriteImage(), new Vector2(50, 50), 1000));
                m_lives[i].WidthScale = 50;
                m_lives[i].Position = new Vector2(50 + 50 * i, 50);
            }

            // Other

            m_fSpeedScaler = 1f;
            m_bFail = false;

            // Load sounds
            m_jump = SoundManager.GetSoundEffect("sounds/jumperJump");
            m_respawn = SoundManager.GetSoundEffect("sounds/jumperRespawn");
            m_hitWall = SoundManager.GetSoundEffect("sounds/jumperHitWall");
            m_walk = SoundManager.GetSoundEffect("sounds/jumperWalking");
            m_iWalkSoundTimer = WALK_WAIT;
        }

        // Generates controlHelpers, which need regenerating after regain.
        public void InitControlHelpers()
        {
            m_controlHelpers = new List<RenderSprite>();
            Vector2 controlPos = new Vector2(70, 140);

            // The button shown depends on which side GameControls reports.
            if (GameControls.IsLeft())
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftTrigger, 50, controlPos, 2000));
            }
            else
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightTrigger, 50, controlPos, 2000));
            }
            m_controlHelperText = "Jump";
        }

        public override void Draw(TimeTracker gameTime)
        {
            // Draw control helpers
            for (int i = 0; i < m_controlHelpers.Count; i++)
            {
                m_controlHelpers[i].Draw(gameTime);
            }
            // The label is positioned from the last helper, and InitControlHelpers always adds
            // one, so Last() has an element.
            SceneRenderer.DrawString(fonts.CONSOLAS_30, m_controlHelperText, m_controlHelpers.Last().Position + new Vector2(50, -20), Color.Black, 1100f);





            m_bg.Draw(gameTime);
            // During the respawn blink the sprite is drawn only when the timer modulo 100 is under
            // 50.
            if (m_bFail && m_iBlinkTimer > 0)
            {
                if (m_iBlinkTimer % 100 < 50)
                {
                    m_spr.Draw(gameTime);
                }
            }
            else
            {
                m_spr.Draw(gameTime);
            }
            for (int i = 0; i < m_buildings.Count; i++)
            {
                m_buildings[i].Draw(gameTime);
            }

            for (int i = 0; i < m_clouds.Count; i++)
            {
                m_clouds[i].Draw(gameTime);
            }

            // Lives are drawn only in the timed round, when both PreTimer and ModeTimer are zero
            // or less.
            if (MultiTaskWindows1.Game1.PreTimer <= 0 && MultiTaskWindows1.Game1.ModeTimer <= 0)
            {
                if (m_lostLife != null)
                {
                    // The fading icon is hidden once no lives remain.
                    if (m_lives.Count > 0)
                    {
                        m_lostLife.Draw(gameTime);
                    }
                }
                for (int i = 0; i < m_lives.Count; i++)
                {
                    m_lives[i].Draw(gameTime);
                }
            }

            // Score
            SceneRenderer.DrawString(fonts.CONSOLAS_30, m_scoreString, new Vector2(200, 40), Color.Black, 1100);

            
        }

        public override void HandleInput(TimeTracker gameTime)
        {  
            // A jump needs the button held and newly pressed in the same frame while grounded;
            // holding in the air runs the hold timer down, and releasing zeros it so gravity
            // resumes at once, which makes a short tap give a short jump.
            if (GameControls.HoldingActivate() || GameControls.HoldingScreen())
            {
                if (m_bOnGround)
                {
                    if (GameControls.PressActivate() || GameControls.TappedScreen())
                    {
                        m_iJumpTimer = MAX_HOLD_TIME;
                        m_vVel = new Vector2(0, -JUMP_SPEED);

                        SoundManager.AddSoundToPlay(m_jump, 0.6f);
                    }
                    
                }
                else
                {
                    if (m_iJumpTimer > 0)
                    {
                        // The timer can go negative; Update only checks whether it is at or below
                        // zero.
                        m_iJumpTimer -= gameTime.ElapsedMilli;
                    } 
                }
            }
            else
            {
                m_iJumpTimer = 0;
            }

            // Pauses when the active controller is disconnected or Start is pressed.
            if (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                new PauseScreen();
            }
            
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            
            // The helpers are rebuilt on every regain, before any exit is handled.
            InitControlHelpers();

            // Pop the screen on an exit condition.
            if (applicatorInfo.Equals("Exit"))
            {
                Game1.PopScreen("");
            }
            if (applicatorInfo.Equals("ExitForced"))
            {
                Game1.PopScreen("Exit");
            }
            // Remove the lives.
            if (applicatorInfo.Equals("Kill"))
            {
                // Emptying the lives list makes the next Update call Game1.EndRound.
                m_lives.Clear();
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Update game speed
            UpdateSpeed(Game1.Difficulty);
            // Update lost life element if it exists.
            if (m_lostLife != null)
            {
                if (m_lostLife.Alpha > 0)
                {
                    // Fades at 2 alpha per unit of FractionOfSecond and clamps at zero; growth and
                    // spin stop once alpha reaches 0.
                    m_lostLife.Alpha -= gameTime.FractionOfSecond * 2;
                    if (m_lostLife.Alpha < 0)
                    {
                        m_lostLife.Alpha = 0;
                    }
                    m_lostLife.WidthScale += gameTime.FractionOfSecond * 300;
                    m_lostLife.Rotation += gameTime.FractionOfSecond * 3;
                }
            }

            m_spr.Update(gameTime);

            // handle the player's game over state: needs falling, and situation for dealing with stupid popping up to top of screen.

            if (m_bFail)
            {
                // A respawn starts once the player has fallen 200 pixels below the screen bottom,
                // and continues while the blink timer is positive.
                if (m_spr.Position.Y > SceneRenderer.GetScreenDim().Y + 200 || m_iBlinkTimer > 0)
                {
                    if (m_iBlinkTimer < BLINK_TIME)
                    {
                        // The respawn sound and the life or score penalty happen only on the first
                        // respawn frame.
                        if (m_iBlinkTimer == 0)
                        {
                            SoundManager.AddSoundToPlay(m_respawn, 0.7f);
                            if (m_lives.Count > 0)
                            {
                                
                                // The hurt particle is skipped for the final life.
                                if (m_lives.Count > 1)
                                {
                                    GameControls.GenerateHurtParticle();
                                }
                                // In the timed round a life icon is removed; when only ModeTimer
                                // is still running the penalty is 10 points instead, and practice
                                // mode costs nothing.
                                if (MultiTaskWindows1.Game1.PreTimer <= 0 && MultiTaskWindows1.Game1.ModeTimer <= 0)
                                {
                                    m_lostLife = m_lives.Last();
                                    m_lives.Remove(m_lives.Last());
                                }
                                else
                                {
                                    if (MultiTaskWindows1.Game1.PreTimer <= 0)
                                    {
                                        AddScore(-10);
                                    }
                                }
                            }
                        }
                        // The player is held at Y = 300 with zero velocity for the whole blink,
                        // and X is unchanged.
                        m_spr.Position = new Vector2(m_spr.Position.X, 300);
                        m_vVel = new Vector2();
                        m_iBlinkTimer += gameTime.ElapsedMilli;
                    }
                    else
                    {
                        m_iBlinkTimer = 0;
                        // Clearing the failure resumes scrolling and scoring on the next frame.
                        m_bFail = false;
                    }
                }
            }

            // Gravity applies only while airborne with the jump hold expired.
            if (!m_bOnGround && m_iJumpTimer <= 0)
            {
                m_vVel += new Vector2(0, SECONDARYSCALER * gameTime.FractionOfSecond * GRAVITY);
            }

            

            // Position uses the velocity already updated this frame.
            m_spr.Position += SECONDARYSCALER * gameTime.FractionOfSecond * m_vVel;

            bool wasOnGround = m_bOnGround;

            // Recomputed from scratch by the collision loop on every frame.
            m_bOnGround = false;

            // While failed, the world freezes: no score is added and clouds and buildings stop.
            if (!m_bFail)
            {
                this.AddScore(gameTime.FractionOfSecond * this.m_fSpeedScaler);

                for (int i = 0; i < m_clouds.Count; i++)
                {
                    m_clouds[i].Position -= m_fSpeedScaler * gameTime.FractionOfSecond * new Vector2(m_cloudSpeeds[i], 0);
                    // A cloud is respawned 250 pixels past the right edge with a new image,
                    // height, depth, speed, width and alpha.
                    if (m_clouds[i].Position.X < -m_clouds[i].SurfaceScale.X)
                    {
                        m_clouds[i] = new RenderSprite(m_cloudImgs[(int)SceneRenderer.GetRand(0, m_cloudImgs.Count)], new Vector2(SceneRenderer.GetScreenDim().X + 250, SceneRenderer.GetRand(0, 500)), SceneRenderer.GetRand(1, 5));
                        m_clouds[i].Alpha = SceneRenderer.GetRand(0.1f, 0.4f);
                        m_cloudSpeeds[i] = SceneRenderer.GetRand(100, 400);
                        m_clouds[i].WidthScale = SceneRenderer.GetRand(40, 500);
                        m_clouds[i].BlendAdditive = true;
                    }
                }
            }

            for (int i = 0; i < m_buildings.Count; i++)
            {
                // Move them, 400 wide at 500 scaler is optimal
                if (!m_bFail)
                {
                    // Only the world scrolls; the player's X never changes.
                    m_buildings[i].Position += SECONDARYSCALER * this.m_fSpeedScaler * gameTime.FractionOfSecond * new Vector2(-BUILDING_SPEED, 0);
                }

                // Overlap test: the boxes overlap horizontally and the player's bottom is no more
                // than 2 pixels above the roof top, or lower than it.
                if (m_spr.Position.X + m_vScale.X / 2 > m_buildings[i].Position.X - m_buildings[i].SurfaceScale.X / 2 && 
                    m_spr.Position.X - m_vScale.X / 2 < m_buildings[i].Position.X + m_buildings[i].SurfaceScale.X / 2 && 
                    m_buildings[i].Position.Y - m_buildings[i].SurfaceScale.Y / 2 - m_spr.Position.Y < m_vScale.Y / 2 + 2)
                {
                    // if above quarter way down: stay above it.
                    if (m_buildings[i].Position.Y - m_buildings[i].SurfaceScale.Y / 2 - m_spr.Position.Y > m_vScale.Y / 2 - 10 ||
                        (m_buildings[i].Position.Y - m_buildings[i].SurfaceScale.Y / 2 - (m_spr.Position.Y - SECONDARYSCALER * gameTime.FractionOfSecond * m_vVel.Y) >= m_vScale.Y / 2 &&
                        m_spr.Position.X + m_vScale.X / 2 > 20 + m_buildings[i].Position.X - m_buildings[i].SurfaceScale.X / 2 &&
                        m_spr.Position.X - m_vScale.X / 2 < -20 + m_buildings[i].Position.X + m_buildings[i].SurfaceScale.X / 2))
                    {
                        m_bOnGround = true;
                        // Snaps the player's bottom onto the roof.
                        m_spr.Position = new Vector2(m_spr.Position.X, m_buildings[i].Position.Y - m_buildings[i].SurfaceScale.Y / 2 - m_vScale.Y / 2);
                    }
                    // otherwise: fail.
                    else
                    {
                        if (!m_bFail)
                        {
                            // The sound plays only on the first frame of a hit.
                            SoundManager.AddSoundToPlay(m_hitWall, 0.6f);
                        }
                        m_bFail = true;
                        // Upward speed is cancelled so the player drops after hitting a wall.
                        if (m_vVel.Y < 0)
                        {
                            m_vVel.Y = 0;
                        }
                    }
                }

                
            }

            if (!m_bOnGround)
            {
                // Cheesy hack to make it animate bad while falling
                m_spr.Timer = m_spr.TotalAnimationTime - 0.01f;
            }

            // Generate new buildings
            if (m_buildings[0].Position.X + m_buildings[0].SurfaceScale.X / 2 < 0)
            {
                RenderSprite recycled = m_buildings[0];
                m_buildings.RemoveAt(0);
                GenerateBuilding(Game1.Difficulty, recycled);
                m_buildings.Add(recycled);
            }


            if (m_bOnGround)
            {
                m_vVel = new Vector2(); // reset velocity because we're standing on something
                if (wasOnGround)
                {
                    m_iWalkSoundTimer -= gameTime.ElapsedMilli;

                    if (m_iWalkSoundTimer < 0)
                    {
                        // The interval shrinks as speed rises: at a scaler of 0.5 it is 400 ms.
                        m_iWalkSoundTimer = (int)((1 / m_fSpeedScaler) * WALK_WAIT);
                        SoundManager.AddSoundToPlay(m_walk, 0.5f, m_iPitchMode * 0.5f);
                        m_iPitchMode = -1 * m_iPitchMode;
                    }
                }

            }
            else
            {
                // Zeroing the timer makes the first step sound play on the second grounded frame,
                // because wasOnGround is false on the landing frame and the next decrement takes
                // the timer below zero.
                m_iWalkSoundTimer = 0;
            }


            // Runs on every Update for as long as the lives list is empty.
            if (m_lives.Count == 0)
            {
                Game1.EndRound();
            }


        }
    }
}
