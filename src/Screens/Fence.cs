/*
 * Runs a minigame in which an electrified rectangle drifts around the screen and the player steers
 * a cat with the stick to keep its shadow inside. Update reads Game1.Difficulty each frame to set
 * drift speed and rectangle size from curves built in the constructor, moves and bounces the
 * rectangle, repositions corner and beam sprites, accrues score and tests the shadow against the
 * rectangle. A miss costs a life, a score penalty or nothing depending on Game1.PreTimer and
 * Game1.ModeTimer, then recentres the cat and briefly freezes input. HandleInput moves the cat and
 * picks its facing animation; InitControlHelpers must have run before the first Draw.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MultiTaskWindows1;
using Renderer;

namespace Screens
{
    // Fence Minigame
    public class Fence : Screen
    {
        private const int NUM_LIVES = 3;                               // Initial lives
        private const float BASE_SPEED = 150.0f;                      // Base speed of the pen
        /// <summary>
        /// Integer copy of m_pos and m_size, refreshed each Update and used for the collision test
        /// and for placing corners and beams.
        /// </summary>
        private Rectangle m_rect;                                     // Rectangle bounds of pen zone
        private List<RenderSprite> m_corners,                         // corners of the pen
                                   m_cornerGlows,                     // cornerGlows of the pen
                                   m_beams;                           // beams of the pen
        private RenderSprite m_bg;                                    // The background image
        private Vector2 m_pos,                                        // position and size of the pen
                        m_size,
                        m_vel;                                        // movement velocity of the pen
        /// <summary>
        /// Milliseconds until the next random velocity; reset to 1000 / m_fSpeed when it runs out.
        /// </summary>
        private int m_iTimer;                                         // Timer to change velocity of the pen
        private float m_fScore;                                       // Score counter
        private String m_scoreString;                                 // Score string to display
        private RenderSprite m_lostLife;                              // Lost life sprite to display when a cat is lost
        private List<RenderSprite> m_lives;                           // List of active lives
        private float m_fSpeed;                                       // Curret move speed
        /// <summary>
        /// Curves keyed by Game1.Difficulty; the X and Y ones give the pen size as a fraction of
        /// the screen, the third a speed multiplier.
        /// </summary>
        private NumericTranslator m_ScaleChangesX, m_ScaleChangesY,   // Influences on how the difficulty level influences movement styles
                                  m_GameSpeeds;
        private List<AnimatedRenderSprite> m_sprSets;                 // Cat animations
        private AnimatedRenderSprite m_spr;                           // Current active cat
        private RenderSprite m_shadow;                                // Current active cat's shadow
        private SoundEffect m_electrocute;                            // Sound of electrocution
        private List<RenderSprite> m_controlHelpers;                  // Control helpers
        private String m_controlHelperText;                           // String to accompany control helpers
        /// <summary>
        /// Milliseconds left during which HandleInput ignores the stick; set to 250 after a miss.
        /// </summary>
        private int m_iPausePlayerTimer;                              // Prevents player from controlling the cat, used after a cat is lost
        private Vector2 m_vGoalPoint;                                 // Goal point of the cat

        // Gets the size of the pen for the difficulty level
        private Vector2 GetRectScale(float difficulty)
        {
            // Curve fractions times the screen size; at difficulty 0 the pen is 0.7 by 0.5 of the
            // screen, e.g. 896 by 360 on a 1280 by 720 screen.
            return new Vector2(m_ScaleChangesX.GetVal(difficulty), m_ScaleChangesY.GetVal(difficulty)) *
                   SceneRenderer.GetScreenDim();
        }

        // Sets the current game speed for the difficulty level
        private void UpdateMoveSpeed(float difficulty)
        {
            m_fSpeed = m_GameSpeeds.GetVal(difficulty);
        }

        // Generates a random velocity vector, based on current speed
        void GenerateVel()
        {
            // Each axis is drawn independently from -1 to 1 and scaled; at speed 0.25 each
            // component is at most 0.25 * 150 = 37.5 units per second.
            m_vel = m_fSpeed * BASE_SPEED * new Vector2(SceneRenderer.GetRand(-1f, 1f), SceneRenderer.GetRand(-1f, 1f));
        }

        private void AddScore(float f)
        {
            // No score changes while Game1.PreTimer is positive, the phase the constructor labels
            // Practice Mode.
            if(Game1.PreTimer > 0)
                return;

            // Gains are announced before being applied; losses are clamped so the score never
            // drops below zero, e.g. a score of 6 with f = -10 becomes f = -6 and ends at 0.
            // Game1.Score moves by the same clamped amount.
            if (f > 0) Game1.RespondScoreChange(m_fScore, m_fScore + f);
            else f = -Math.Min(-f, m_fScore);
            Game1.Score += f;
            m_fScore += f;

            m_scoreString = "Score: " + (int)(m_fScore);
        }

        // Constructor
        public Fence()
            : base(false, false, false)
        {
            // Initial difficulty curves
            m_ScaleChangesX = new NumericTranslator();
            // Pen width stays 0.7 of the screen up to difficulty 20 and is 0.4 at 120.
            m_ScaleChangesX.AddVal(0, .7f);
            m_ScaleChangesX.AddVal(20, .7f);
            m_ScaleChangesX.AddVal(120, .4f);

            m_ScaleChangesY = new NumericTranslator();
            m_ScaleChangesY.AddVal(0, .5f);
            m_ScaleChangesY.AddVal(20, .5f);
            m_ScaleChangesY.AddVal(120, .3f);

            m_GameSpeeds = new NumericTranslator();
            // Speed multiplier of 0.25, 0.5 and 1.5 at difficulties 0, 15 and 120; it scales drift
            // speed, how often the direction changes and the score rate.
            m_GameSpeeds.AddVal(0, 0.25f);
            m_GameSpeeds.AddVal(15, 0.5f);
            m_GameSpeeds.AddVal(120, 1.5f);

            // Generate score counter graphics
            m_fScore = 0f;
            if (Game1.PreTimer > 0) m_scoreString = "Practice Mode";
            else m_scoreString = "Score: " + (int)(m_fScore);

            // Generate background
            m_bg = SpriteManager.GetSprite("images/games/fenceBg", SceneRenderer.GetCameraPosition(), 0);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();

            // Generate animations
            m_sprSets = new List<AnimatedRenderSprite>();
            m_sprSets.Add(new AnimatedRenderSprite("images/games/fenceSprites2", .1f, true, new Rectangle(0, 0, 54, 70), 3, 1, 60));
            m_sprSets.Add(new AnimatedRenderSprite("images/games/fenceSprites2", .1f, true, new Rectangle(0, 78, 54, 70), 3, 1, 60));
            m_sprSets.Add(new AnimatedRenderSprite("images/games/fenceSprites2", .1f, true, new Rectangle(0, 159, 54, 70), 3, 1, 60));
            // The fourth set repeats the third set's frames and is mirrored, giving the opposite
            // side-facing animation chosen in HandleInput.
            m_sprSets.Add(new AnimatedRenderSprite("images/games/fenceSprites2", .1f, true, new Rectangle(0, 159, 54, 70), 3, 1, 60));
            m_sprSets.Last().Mirror = true;

            // Set current active animation
            m_spr = m_sprSets[0];
            m_spr.Position = SceneRenderer.GetCameraPosition();

            // Generate cat shadow graphics
            m_shadow = SpriteManager.GetSprite("images/games/fenceSprites2", 
                                               new Rectangle(170, 221, 53, 22), 
                                               SceneRenderer.GetCameraPosition(), 
                                               50);

            // Generate current pen position and size
            m_rect = new Rectangle(50, 50, (int)SceneRenderer.GetScreenDim().X - 100, (int)SceneRenderer.GetScreenDim().Y - 100);
            // The starting pen fills the screen less a 50-unit margin; the first Update resizes it
            // to the difficulty curve while keeping its centre.
            m_size = new Vector2(m_rect.Width, m_rect.Height);
            m_pos = new Vector2(m_rect.X, m_rect.Y);

            // Initial action
            UpdateMoveSpeed(Game1.Difficulty);
            GenerateVel();
            m_iTimer = 1000;

            // Generate corner objects
            m_corners = new List<RenderSprite>();
            m_cornerGlows = new List<RenderSprite>();
            for (int i = 0; i < 4; i++)
            {
                m_corners.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(202, 0, 53, 83), new Vector2(), 90));
                m_cornerGlows.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(166, 89, 90, 113), new Vector2(), 89));

                m_corners.Last().Origin = new Vector2(0, 30f);
                m_cornerGlows.Last().Origin = new Vector2(0, 30f);
            }

            // Generate Beam Objects
            m_beams = new List<RenderSprite>();
            for (int i = 0; i < 4; i++)
            {
                m_beams.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), new Vector2(), 80));
                // Odd-indexed beams, right and left, are turned 90 degrees so their length runs
                // vertically; UpdateBeamPositions sizes them by the rectangle height.
                m_beams.Last().Rotation = (float)(Math.PI / 2.0) * (i % 2);
                if (i == 0) m_beams.Last().Depth = 10f;
            }

            UpdateCornerPositions();
            UpdateBeamPositions();

            // Generate scoreboard lives prompt
            m_fSpeed = .5f;
            m_lives = new List<RenderSprite>();
            for (int i = 0; i < NUM_LIVES; i++)
            {
                // Life icons reuse the cat image and sit 50 units apart along the top left.
                m_lives.Add(new RenderSprite(m_spr.GetRenderSprite().GetSpriteImage(),
                                             new Vector2(50, 50),
                                             1000));
                m_lives[i].WidthScale = 50f;
                m_lives[i].Position = new Vector2(50 + 50 * i, 50f);
            }

            UpdateShadowPos();
            m_iPausePlayerTimer = 0;

            // Initialize electrocution sound
            m_electrocute = SoundManager.GetSoundEffect("sounds/electrocute");

            m_vGoalPoint = m_spr.Position;
        }

        // Control helpers set here
        public void InitControlHelpers()
        {
            // Draw reads m_controlHelpers.Last(), so this list must exist and be non-empty before
            // the first Draw; OnRegainFocus rebuilds it each time the screen regains focus.
            m_controlHelpers = new List<RenderSprite>();
            Vector2 controlPos = new Vector2(70f, 140f);

            if (GameControls.IsLeft())
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftStick, 80f, controlPos, 2000f));
            else
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightStick, 80f, controlPos, 2000f));

            m_controlHelperText = "Avoid Beams";
        }

        // Draw game elements
        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_controlHelpers.Count; i++)
            {
                m_controlHelpers[i].Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.MenuFont,
                                      m_controlHelperText,
                                      m_controlHelpers.Last().Position + new Vector2(50, -20),
                                      Color.Black,
                                      1100f);

            m_spr.Draw(gameTime);

            m_bg.Draw(gameTime);
            m_shadow.Draw(gameTime);

            for (int i = 0; i < m_corners.Count; i++)
            {
                m_corners[i].Draw(gameTime);
                m_cornerGlows[i].Draw(gameTime);
            }

            for (int i = 0; i < m_beams.Count; i++)
                m_beams[i].Draw(gameTime);

            // Life icons appear only in the phase in which a miss removes a life.
            if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
            {
                // The fading lost-life icon is hidden once no lives remain.
                if (m_lostLife != null && m_lives.Count > 0) m_lostLife.Draw(gameTime);
                for (int i = 0; i < m_lives.Count; i++) m_lives[i].Draw(gameTime);
            }

            // Draw score string
            SceneRenderer.DrawString(fonts.MenuFont,
                                     m_scoreString,
                                     new Vector2(200, 40),
                                     Color.Black,
                                     1100f);
        }

        // Game logic updated here
        public override void Update(TimeTracker gameTime)
        {
            // Update animations
            for (int i = 0; i < m_sprSets.Count; i++)
            {
                // Every animation set is advanced, not only the active one, so switching facing
                // continues from a running cycle.
                m_sprSets[i].Update(gameTime);
            }

            // Generate speed change
            UpdateMoveSpeed(Game1.Difficulty);

            // Generate random movement direction
            m_iTimer -= gameTime.ElapsedMilli;
            if (m_iTimer < 0)
            {
                // Higher speed shortens the interval: 1000 / 0.25 gives 4000 ms, 1000 / 1.5 about
                // 666 ms.
                m_iTimer = (int)(1000f / m_fSpeed);
                GenerateVel();
            }

            // Update lost life animation
            if (m_lostLife != null && m_lostLife.Alpha > 0)
            {
                // The lost-life icon fades out over half a second while growing and spinning; the
                // clamp stops alpha at zero, which also ends this block.
                m_lostLife.Alpha -= gameTime.FractionOfSecond * 2;
                if (m_lostLife.Alpha < 0) m_lostLife.Alpha = 0;

                m_lostLife.WidthScale += gameTime.FractionOfSecond * 300;
                m_lostLife.Rotation += gameTime.FractionOfSecond * 3;
            }

            // Incrememt score timer
            AddScore(gameTime.FractionOfSecond * m_fSpeed);
            
            // Update pen geometry
            Vector2 oldSize = m_size;
            m_size = GetRectScale(Game1.Difficulty);
            // Shifting by half the size change keeps the pen centre fixed as it grows or shrinks.
            m_pos = m_pos + (oldSize - m_size) / 2f;

            // Update position based on velocity and rectangles
            m_pos += m_vel * gameTime.FractionOfSecond;
            // At each edge the pen is clamped inside the screen and that velocity component is
            // forced to point back inward.
            if (m_pos.X < 0)
            {
                m_vel.X = Math.Abs(m_vel.X);
                m_pos.X = 0;
            }
            else if (m_pos.X > SceneRenderer.GetScreenDim().X - m_size.X)
            {
                m_pos.X = SceneRenderer.GetScreenDim().X - m_size.X;
                m_vel.X = -Math.Abs(m_vel.X);
            }
            if (m_pos.Y < 0)
            {
                m_vel.Y = Math.Abs(m_vel.Y);
                m_pos.Y = 0;
            }
            else if (m_pos.Y > SceneRenderer.GetScreenDim().Y - m_size.Y)
            {
                m_pos.Y = SceneRenderer.GetScreenDim().Y - m_size.Y;
                m_vel.Y = -Math.Abs(m_vel.Y);
            }
            // Truncated to whole units for the rectangle used by the collision test and sprite
            // placement.
            m_rect.X = (int)m_pos.X;
            m_rect.Y = (int)m_pos.Y;
            m_rect.Width = (int)m_size.X;
            m_rect.Height = (int)m_size.Y;

            UpdateCornerPositions();
            UpdateBeamPositions();
            
            // Check to see if cat fell out of rectangle
            if (m_shadow.Position.X - 15 < m_rect.Left || m_shadow.Position.X + 15 > m_rect.Right ||
                m_shadow.Position.Y > m_rect.Bottom || m_shadow.Position.Y < m_rect.Top)
            {
                // Reached when the shadow, widened by 15 units on each side, crosses a side edge,
                // or its point crosses the top or bottom edge.
                if (m_lives.Count > 0)
                {
                    // The hurt particle is skipped on the final life.
                    if(m_lives.Count > 1)
                        GameControls.GenerateHurtParticle();

                    // In full play, with both timers at zero, a life is removed and kept in
                    // m_lostLife for its fade animation; with only ModeTimer running the miss
                    // costs 10 points; while PreTimer runs nothing is lost.
                    if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
                    {
                        m_lostLife = m_lives.Last();
                        m_lives.Remove(m_lives.Last());
                    }
                    else if (Game1.PreTimer <= 0)
                    {
                        AddScore(-10);
                    }

                    // ..Then reset
                    m_vel = new Vector2();
                    // Zero velocity with a one-second timer holds the pen still until Update next
                    // calls GenerateVel.
                    m_iTimer = 1000;

                    // Play Sound
                    SoundManager.AddSoundToPlay(m_electrocute, 1f, 0f, 0);
                    // Prevent Player Control
                    m_iPausePlayerTimer = 250;

                }

                // Recentres the cat on the pen and moves its shadow along, so the next test starts
                // inside.
                m_spr.Position = new Vector2(m_rect.Center.X, m_rect.Center.Y);
                m_vGoalPoint = m_spr.Position;
                UpdateShadowPos();
            }

            // Reached through lost lives or a Kill passed to OnRegainFocus.
            if (m_lives.Count == 0)
            {
                Game1.EndRound();
            }
        }

        // Update corner positions to new bounds
        private void UpdateCornerPositions()
        {
            //UL
            m_corners[0].Position = new Vector2(m_rect.Left, m_rect.Top);
            //UR
            m_corners[1].Position = new Vector2(m_rect.Right, m_rect.Top);
            //BL
            m_corners[2].Position = new Vector2(m_rect.Left, m_rect.Bottom);
            //BR
            m_corners[3].Position = new Vector2(m_rect.Right, m_rect.Bottom);

            // Calculate corner glows
            for (int i = 0; i < m_cornerGlows.Count; i++)
            {
                m_cornerGlows[i].Position = m_corners[i].Position;
                // Widths are re-rolled between 100 and 120 every frame, so the glows flicker.
                m_cornerGlows[i].WidthScale = SceneRenderer.GetRand(100f, 120f);
            }
        }

        // Update beam positions and thickness
        private void UpdateBeamPositions()
        {
            //Top
            m_beams[0].Position = new Vector2(m_rect.Center.X, m_rect.Top);
            // Beam length matches the rectangle side; thickness is re-rolled between 40 and 60
            // every frame.
            m_beams[0].SurfaceScale = new Vector2(m_rect.Width, SceneRenderer.GetRand(40f, 60f));
            //Right
            m_beams[1].Position = new Vector2(m_rect.Right, m_rect.Center.Y);
            m_beams[1].SurfaceScale = new Vector2(m_rect.Height, SceneRenderer.GetRand(40f, 60f));
            //Bottom
            m_beams[2].Position = new Vector2(m_rect.Center.X, m_rect.Bottom);
            m_beams[2].SurfaceScale = new Vector2(m_rect.Width, SceneRenderer.GetRand(40f, 60f));
            //Left
            m_beams[3].Position = new Vector2(m_rect.Left, m_rect.Center.Y);
            m_beams[3].SurfaceScale = new Vector2(m_rect.Height, SceneRenderer.GetRand(40f, 60f));
        }

        //  Movement controls
        public override void HandleInput(TimeTracker gameTime)
        {
            // The stick is ignored while the pause timer is positive; the timer only counts down
            // in the else branch here.
            if (m_iPausePlayerTimer <= 0)
            {

                Vector2 dir = GameControls.GetStick();
                dir.Y = -dir.Y;

                Vector2 unitDir = dir;
                // With a centred stick this normalises a zero vector and gives NaN components,
                // which is why unitDir is used only inside the length checks below.
                unitDir.Normalize();

                if (dir.Length() > 0.2f)
                {
                    // Below 0.2 is a dead zone; above it, speed is 500 times the stick length
                    // raised to GameControls.Sensitivity, e.g. length 0.5 with sensitivity 2 gives
                    // 125 units per second.
                    m_spr.Position += 500f * gameTime.FractionOfSecond * unitDir * (float)Math.Pow(dir.Length(), GameControls.Sensitivity);
                }

                UpdateShadowPos();

                if (dir.Length() > .3f)
                {
                    // Removes the first 0.3 of length and rescales the rest to the 0 to 1 range;
                    // the dominant axis then picks set 2 or its mirror 3 for horizontal, set 0 for
                    // positive Y and set 1 for negative Y.
                    dir -= unitDir * .3f;
                    dir /= .7f;
                    if (Math.Abs(dir.X) > Math.Abs(dir.Y))
                    {
                        if (dir.X > 0)
                        {
                            // The new set takes the current position before becoming active so the
                            // cat does not jump.
                            m_sprSets[2].Position = m_spr.Position;
                            m_spr = m_sprSets[2];
                        }
                        else
                        {
                            m_sprSets[3].Position = m_spr.Position;
                            m_spr = m_sprSets[3];
                        }
                    }
                    else
                    {
                        if (dir.Y > 0)
                        {
                            m_sprSets[0].Position = m_spr.Position;
                            m_spr = m_sprSets[0];
                        }
                        else
                        {
                            m_sprSets[1].Position = m_spr.Position;
                            m_spr = m_sprSets[1];
                        }
                    }
                }
            }
            else
            {
                m_iPausePlayerTimer -= gameTime.ElapsedMilli;
            }

            // A disconnected controller or a Start press opens a PauseScreen.
            if(!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) ||
               ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                new PauseScreen();
        }

        // Regain focus when returning to screen
        public override void OnRegainFocus(String applicatorInfo)
        {
            InitControlHelpers();
            // Exit closes this screen; ExitForced closes it passing Exit to PopScreen; Kill
            // empties the lives so the next Update ends the round.
            if (applicatorInfo.Equals("Exit"))
                Game1.PopScreen("");
            if (applicatorInfo.Equals("ExitForced"))
                Game1.PopScreen("Exit");
            if (applicatorInfo.Equals("Kill"))
                m_lives.Clear();
        }

        // Update cat shadow position
        private void UpdateShadowPos()
        {
            // The shadow sits 35 units below the cat, and it is the shadow, not the cat sprite,
            // that Update tests against the pen.
            m_shadow.Position = m_spr.Position + new Vector2(0, 35f);
        }
    }
}
