/*
 * Runs a side-scrolling flying minigame screen in which the player holds a button to rise against
 * gravity while tunnel sections scroll left. Update advances the physics, earns score over time,
 * and moves every section. When the flier's test point is inside no section it crashes: a copy of
 * its sprite falls off screen, a life or score is taken, and the flier blinks and respawns.
 * Sections that scroll off the left edge are recycled to the right, with their size and offset
 * taken from difficulty tables. InitControlHelpers must run, through OnRegainFocus, before Draw,
 * because Draw reads the helper list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Renderer;
using MultiTaskWindows1;

namespace Screens
{
    public class Flier : Screen
    {
        SineModulatedSprite m_spr;
        AnimatedRenderSprite m_propellar;
        RenderSprite m_bg;
        /// <summary>
        /// Two wall sprites per section: index 2i is the bottom wall and 2i+1 is the top wall of
        /// m_blocks[i]. Update relies on this, so the two lists must stay in step, with the sprite
        /// list exactly twice as long.
        /// </summary>
        List<RenderSprite> m_blockSurrounding;
        List<Rectangle> m_blocks;            

        /// <summary>
        /// Vertical velocity in pixels per second, before scaling by game speed; only Y is ever
        /// changed.
        /// </summary>
        Vector2 m_vVel;
        bool m_bBoosting;
        float m_fAnimTime;
        bool m_bDead;
        const float DOWN_SPEED = 600.0f;
        const float BOOST_SPEED = 600.0f;
        const float HORIZ_SPEED = 400.0f;
        RenderSprite m_DeadSprite;
        Vector2 m_vDeadVel;
        /// <summary>
        /// Horizontal gap between neighbouring sections. It is smaller than TUNNEL_RECT_WIDTH
        /// (100), so each section overlaps the next and the tunnel has no gaps.
        /// </summary>
        const int DIST_SECT = 65;
        const int TUNNEL_RECT_WIDTH = 100;
        const int FLUTTER_WAIT = 3000;

        List<RenderSprite> m_lives;

        List<RenderSprite> m_controlHelpers;
        string m_controlHelperText;

        /// <summary>
        /// Does nothing while the pre-timer runs. A gain notifies Game1 with the old and new score.
        /// A loss is clamped so the score never drops below zero: with a score of 6 and f = -10, f
        /// becomes -6 and the score ends at 0. Game1.Score changes by the same clamped amount.
        /// </summary>
        private void AddScore(float f)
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

        float m_fGameSpeed;

        const int NUM_LIVES = 3;
        /// <summary>
        /// Builds the section to the right of the current last one, 65 px further along. At
        /// difficulty 0 the height is 500 and the skew range is 40, so with a previous centre at Y
        /// 400 and a random offset of 20, Y = 420 - 250 = 170. The position is read from m_blocks
        /// directly, so it must be called before the new section is appended.
        /// </summary>
        private Rectangle GetNextTunnelRect(float difficulty, Rectangle rPrev)
        {
            Rectangle ret = new Rectangle();
            ret.Width = TUNNEL_RECT_WIDTH;
            ret.X = m_blocks[m_blocks.Count - 1].X + DIST_SECT;
            ret.Height = (int)m_BlockHeights.GetVal(difficulty);
            float range = m_SkewRanges.GetVal(difficulty);
            ret.Y = m_blocks[m_blocks.Count-1].Center.Y + (int)SceneRenderer.GetRand(-range,range) - ret.Height/2;
            // A section pushed past the top or bottom is pinned 40 px inside that edge.
            if (ret.Top < 0)
            {
                ret.Y = 40;
            }
            else if (ret.Bottom > SceneRenderer.GetScreenDim().Y)
            {
                ret.Y = (int)SceneRenderer.GetScreenDim().Y - ret.Height - 40;
            }
            return ret;
        }

        /// <summary>
        /// Tables that AddVal fills as pairs of difficulty and value, and that GetVal reads by
        /// difficulty. They give game speed, section height and vertical skew.
        /// </summary>
        NumericTranslator m_GameSpeeds;
        NumericTranslator m_BlockHeights;
        NumericTranslator m_SkewRanges;

        private void UpdateGameSpeed(float difficulty)
        {
            // Runs on every Update, so a change in difficulty takes effect on the next frame.
            m_fGameSpeed = m_GameSpeeds.GetVal(difficulty);


        }

        public Flier() : base(false,false,false)
        {
            m_GameSpeeds = new NumericTranslator();
            m_GameSpeeds.AddVal(0, 0.25f);
            m_GameSpeeds.AddVal(10, 0.50f);
            m_GameSpeeds.AddVal(15, 0.50f);
            m_GameSpeeds.AddVal(40, 1.00f);
            m_GameSpeeds.AddVal(120, 1.70f);

            m_BlockHeights = new NumericTranslator();
            m_BlockHeights.AddVal(0, 500);
            m_BlockHeights.AddVal(10, 500);
            m_BlockHeights.AddVal(20, 450);
            m_BlockHeights.AddVal(30, 400);
            m_BlockHeights.AddVal(120, 250);

            m_SkewRanges = new NumericTranslator();
            m_SkewRanges.AddVal(0, 40);  
            m_SkewRanges.AddVal(20, 40);
            m_SkewRanges.AddVal(30, 60);

            {
                m_fScore = 0;
                if (Game1.PreTimer > 0)
                {
                    m_scoreString = "Practice Mode";
                }
                else
                {
                    m_scoreString = "Score: " + 0;
                }
                m_iBlinkTimer = 0;
                RenderSprite temp;

                

                temp = SpriteManager.GetSprite("images/games/flierSprites", new Rectangle(1, 1, 88, 72), new Vector2(100, 300), 100);
                // The wrapper gets 0.9 and 1.0 times the sprite's width scale.
                m_spr = new SineModulatedSprite(temp, 600, temp.WidthScale * 0.9f, temp.WidthScale, true);

                m_spr.Sprite.Origin = new Vector2(7, -34);

                m_propellar = new AnimatedRenderSprite("images/games/flierSprites", 0.06f, true, new Rectangle(0, 78, 140, 60), 1, 3, 110);
                m_bg = SpriteManager.GetSprite("images/games/flierBg", SceneRenderer.GetCameraPosition(), 0);
                m_bg.SurfaceScale = SceneRenderer.GetScreenDim();

                m_blockSurrounding = new List<RenderSprite>();
                m_blocks = new List<Rectangle>();

                float MAX_WIDTH = SceneRenderer.GetScreenDim().X;


                // Y = (int)(0.5 × 200) + 50 = 150, so the first section spans Y 150 to 650 with
                // its centre at 400. Later sections wander from there.
                m_blocks.Add(new Rectangle(0, (int)(0.5f * (250 - 50)) + 50, TUNNEL_RECT_WIDTH, 500));
                m_blockSurrounding.Add(SpriteManager.GetSprite("images/games/flierSprites2", new Rectangle(156, 0, TUNNEL_RECT_WIDTH, 247), new Vector2(0, 300), 10));
                m_blockSurrounding.Last().Origin = 0.5f * new Vector2(-m_blockSurrounding.Last().SurfaceScale.X, -m_blockSurrounding.Last().SurfaceScale.Y);
                m_blockSurrounding.Add(SpriteManager.GetSprite("images/games/flierSprites2", new Rectangle(156, 0, TUNNEL_RECT_WIDTH, 247), new Vector2(0, 300), 10));
                m_blockSurrounding.Last().Origin = 0.5f * new Vector2(-m_blockSurrounding.Last().SurfaceScale.X, m_blockSurrounding.Last().SurfaceScale.Y);


     

                // Fills the screen plus 130 px of margin with sections. On a 1280-wide screen the
                // loop runs for width 65 through 1365, which adds 21 sections to the first one.
                for (int width = DIST_SECT; width < MAX_WIDTH + 130; width += DIST_SECT)
                {
                    m_blocks.Add(GetNextTunnelRect(0, m_blocks[m_blocks.Count - 1]));
                    // Depth rises slightly with each section (10 + width/1000), so sections placed
                    // further right get a higher depth.
                    m_blockSurrounding.Add(SpriteManager.GetSprite("images/games/flierSprites2", new Rectangle(156, 0, TUNNEL_RECT_WIDTH, 247), new Vector2(m_blocks[m_blocks.Count - 1].X, m_blocks[m_blocks.Count - 1].Bottom), 10 + (width / 1000.0f)));
                    m_blockSurrounding.Last().Origin = 0.5f * new Vector2(-m_blockSurrounding.Last().SurfaceScale.X, -m_blockSurrounding.Last().SurfaceScale.Y);

                    m_blockSurrounding.Add(SpriteManager.GetSprite("images/games/flierSprites2", new Rectangle(156, 0, TUNNEL_RECT_WIDTH, 247), new Vector2(m_blocks[m_blocks.Count - 1].X, m_blocks[m_blocks.Count - 1].Top), 10 + (width / 1000.0f)));
                    m_blockSurrounding.Last().Origin = 0.5f * new Vector2(-m_blockSurrounding.Last().SurfaceScale.X, m_blockSurrounding.Last().SurfaceScale.Y);


                }

                m_bBoosting = false;
                m_vVel = new Vector2(0, 0);
                m_fAnimTime = 0;
                m_bDead = false;

                m_lives = new List<RenderSprite>();
                // The life icons are lined up at X 50, 100 and 150, each 50 wide.
                for(int i = 0; i < NUM_LIVES; i++)
                {
                    m_lives.Add( SpriteManager.GetSprite("images/games/flierSprites", new Rectangle(150,0,106,78),
                        m_spr.Sprite.Position-m_spr.Sprite.Origin,
                        m_spr.Sprite.Depth
                        ));
                    m_lives[i].WidthScale = 50;
                    m_lives[i].Position = new Vector2(50+50*i,50);
                }

                m_fGameSpeed = 1;

                m_flutter = SoundManager.GetSoundEffect("sounds/flierFlutter3");
                m_crash = SoundManager.GetSoundEffect("sounds/flierCrash");
                m_respawnSound = SoundManager.GetSoundEffect("sounds/flierRespawn");
                // The first flutter sound plays once one full clip length has counted down in
                // Update.
                m_iFlutterTimer = (int)(m_flutter.Duration.TotalMilliseconds);
            }
        }
        /// <summary>
        /// Shows the left or right trigger as the "Float" hint, depending on GameControls.IsLeft.
        /// It is rebuilt on every focus regain, so a change in that setting shows up after a pause.
        /// </summary>
        public void InitControlHelpers()
        {
            m_controlHelpers = new List<RenderSprite>();
            Vector2 controlPos = new Vector2(70, 140);
            if (GameControls.IsLeft())
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftTrigger, 50.0f, controlPos, 2000));
            }
            else
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightTrigger, 50.0f, controlPos, 2000));
            }
            m_controlHelperText = "Float";
        }
        SoundEffect m_flutter;
        int m_iFlutterTimer;
        SoundEffect m_crash;
        SoundEffect m_respawnSound;
        /// <summary>
        /// Clears velocity and moves the flier to the vertical centre of the first section whose
        /// (Left, Right] range holds its X. If no section holds it, the position stays as it is. It
        /// runs at the moment of the crash, and the tunnel does not move while the flier is dead.
        /// </summary>
        private void FindRespawnPosition()
        {
            m_vVel = new Vector2(0, 0);
            for (int i = 0; i < m_blocks.Count; i++)
            {
                float xPos = m_spr.Sprite.Position.X;
                if (xPos > m_blocks[i].Left)
                {
                    if (xPos <= m_blocks[i].Right)
                    {
                        m_spr.Sprite.Position=new Vector2(xPos, m_blocks[i].Center.Y);
                        m_propellar.Position = m_spr.Sprite.Position + new Vector2(0, 14);
                        return;
                    }
                }
            }
        }
        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_controlHelpers.Count; i++)
            {
                m_controlHelpers[i].Draw(gameTime);
            }
            // The label sits 50 px right and 20 px above the last helper, so the helper list must
            // not be empty.
            SceneRenderer.DrawString(fonts.LCD,m_controlHelperText,m_controlHelpers.Last().Position+new Vector2(50,-20),
                Color.Black,1100);
            if (m_bDead)
            {
                m_DeadSprite.Draw(gameTime);
                // During the respawn blink, the flier is visible for the first 50 ms of every 100
                // ms.
                if (m_iBlinkTimer > 0 && m_iBlinkTimer % 100 < 50)
                {
                    m_spr.Draw(gameTime);
                    m_propellar.Draw(gameTime);
                }
            }
            else
            {
                m_spr.Draw(gameTime);
                m_propellar.Draw(gameTime);
            }
            // Lives and the lost-life effect are hidden while the pre-timer or mode timer is
            // running. In those phases a crash takes no life.
            if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
            {
                if (m_lostLife != null && m_lives.Count > 0)
                {
                    m_lostLife.Draw(gameTime);
                }
                for (int i = 0; i < m_lives.Count; ++i)
                {
                    m_lives[i].Draw(gameTime);
                }
            }
            for (int i = 0; i < m_blockSurrounding.Count; ++i)
            {
                m_blockSurrounding[i].Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.LCD,m_scoreString,
                new Vector2(200,40),Color.Black,1100);

      
            m_bg.Draw(gameTime);

        }
        RenderSprite m_lostLife;



        public override void HandleInput(TimeTracker gameTime)
        {
         
            // Boosting is true only while the activate input or the screen input is held.
            if (GameControls.HoldingActivate() || GameControls.HoldingScreen()) 
            {
                m_bBoosting = true;
              }
            else 
            {
                m_bBoosting = false;
            }


            // A disconnected controller pauses the game just as pressing Start does. A PauseScreen
            // is constructed and no reference to it is kept.
            if(!ControlManager.ControlConn(ControlManager.ActiveMenuIndex)
                ||ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {

                 new PauseScreen();
            }
          
        }
        public override void OnRegainFocus(string applicatorInfo)
        {
            InitControlHelpers();

            // These checks are independent ifs. "ExitForced" pops with "Exit", and "Exit" pops
            // with an empty string.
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
                // Clearing the lives makes the next Update call EndRound.
                m_lives.Clear();
            }
        }
        float m_fScore;
        string m_scoreString;
        int m_iBlinkTimer;
        const int BLINK_TIME = 500;
        public override void Update(TimeTracker gameTime)
        {
            UpdateGameSpeed(Game1.Difficulty);
            // The lost-life icon fades out in 0.5 s, widening by 300 px/s and spinning by 3 rad/s.
            // Once its alpha reaches 0 it stops changing.
            if (m_lostLife != null && m_lostLife.Alpha > 0)
            {
                m_lostLife.Alpha -= gameTime.FractionOfSecond * 2;
                if (m_lostLife.Alpha < 0)
                {
                    m_lostLife.Alpha = 0;
                }
                m_lostLife.WidthScale += gameTime.FractionOfSecond * 300;
                m_lostLife.Rotation += gameTime.FractionOfSecond*3;

            }

            // The crash copy falls with 700 px/s² gravity, starting from the initial velocity set
            // at the crash. Scoring, physics and scrolling all stop while the flier is dead.
            if (m_bDead)
            {
                m_vDeadVel += new Vector2(0, 700 * gameTime.FractionOfSecond);
                m_DeadSprite.Position += m_vDeadVel * gameTime.FractionOfSecond;
                m_DeadSprite.Rotation += 2 * gameTime.FractionOfSecond;
                if (m_DeadSprite.Position.Y > SceneRenderer.GetScreenDim().Y + 200)
                {
                    // Once the copy is 200 px below the screen, the blink timer counts up to
                    // BLINK_TIME. The respawn sound plays only on the first tick, when the timer
                    // is still 0. After that the flier comes back to life.
                    if (m_iBlinkTimer < BLINK_TIME)
                    {
                        if (m_iBlinkTimer == 0)
                        {
                            SoundManager.AddSoundToPlay(m_respawnSound, 1.0f, 0f);
                        }
                        m_iBlinkTimer += gameTime.ElapsedMilli;
                    }
                    else
                    {
                        m_iBlinkTimer = 0;
                        m_bDead = false;
                    }
                }

            }
            else
            {
                m_iFlutterTimer -= gameTime.ElapsedMilli;
                if (m_iFlutterTimer < 0)
                {
                    m_iFlutterTimer = (int)(m_flutter.Duration.TotalMilliseconds);
                    SoundManager.AddSoundToPlay(m_flutter, SceneRenderer.GetRand(0.2f, 0.6f), 0.0f);

                }
                // Score grows by the game speed per second, for example 0.25 points per second at
                // difficulty 0.
                AddScore(m_fGameSpeed*gameTime.FractionOfSecond);
                Vector2 accel;
                // Thrust (BOOST_SPEED) and gravity (DOWN_SPEED) are both 600. While the velocity
                // still points against the input, four times more is added, so reversing runs at
                // 3000 px/s² and continuing at 600 px/s².
                if (m_bBoosting)
                {
                    accel = new Vector2(0, -BOOST_SPEED * gameTime.FractionOfSecond);
                    m_vVel += accel;
                    if (m_vVel.Y > 0)
                    {
                        m_vVel += accel*4;
                    }
                }
                else
                {
                    accel = new Vector2(0, DOWN_SPEED * gameTime.FractionOfSecond);
                    m_vVel += accel;
                    if (m_vVel.Y < 0)
                    {
                        m_vVel += accel*4;
                    }
                }

                // Game speed scales vertical motion as well as scrolling, so the whole game runs
                // faster at higher difficulty.
                m_spr.Sprite.Position += m_fGameSpeed * m_vVel * gameTime.FractionOfSecond;
                m_propellar.Update(gameTime);
                m_propellar.Position = m_spr.Sprite.Position + new Vector2(0, 14);

                m_fAnimTime += gameTime.FractionOfSecond;

                m_spr.Update(gameTime);

                m_spr.Sprite.Rotation = 0.15f + (float)Math.Sin(m_fAnimTime * 6) * 0.2f;

                // π/3 is exactly one period of sin(6t), so wrapping the time keeps the value small
                // with no jump in rotation.
                if (m_fAnimTime > Math.PI / 3.0)
                {
                    m_fAnimTime -= (float)(Math.PI / 3.0f);
                }

                bool inTunnel = false;
                for (int i = 0; i < m_blocks.Count; i++)
                {
                    // Walls move at 400 px/s times game speed, and each section's X is then copied
                    // from its bottom wall. The sprites therefore set where the rectangles are.
                    m_blockSurrounding[i * 2].Position -= m_fGameSpeed * gameTime.FractionOfSecond * new Vector2(HORIZ_SPEED, 0);
                    m_blockSurrounding[i * 2 + 1].Position -= m_fGameSpeed * gameTime.FractionOfSecond * new Vector2(HORIZ_SPEED, 0);
                    Rectangle r = m_blocks[i];
                    r.X = (int)m_blockSurrounding[i * 2].Position.X;
                    m_blocks[i] = r;
                    // The test point is the flier's X at half its height below its position.
                    if (m_blocks[i].Contains((int)m_spr.Sprite.Position.X, (int)(m_spr.Sprite.Position.Y + 0.5f * m_spr.Sprite.SurfaceScale.Y)))
                    {
                        inTunnel = true;
                    }

                }
                // Touching no section is the crash.
                if (!inTunnel)
                {
                    SoundManager.AddSoundToPlay(m_crash, 1.0f, 0.0f);
                    m_bDead = true;
                    m_DeadSprite = SpriteManager.GetSprite("images/games/flierSprites", new Rectangle(150, 0, 106, 78),
                        m_spr.Sprite.Position - m_spr.Sprite.Origin,
                        m_spr.Sprite.Depth
                        );
                    m_vDeadVel = new Vector2(200, -500);
                    // A hurt particle is generated only when more than one life remains. Outside
                    // the pre-timer and mode timer the last life icon is removed and kept for the
                    // fade effect. During a mode timer only, 10 points are taken instead.
                    if (m_lives.Count > 0)
                    {
                        if (m_lives.Count > 1)
                        {
                            GameControls.GenerateHurtParticle();
                        }
                        if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
                        {
                            m_lostLife = m_lives.Last();
                            m_lives.Remove(m_lives.Last());
                        }
                        else if(Game1.PreTimer <= 0)
                        {
                            AddScore(-10);
                        }




                    }
                    FindRespawnPosition();
                }
                // Once the leftmost section has fully passed the left edge, it and its two wall
                // sprites are reused. It is removed from the front and rebuilt after the last
                // section, using the current difficulty.
                if (m_blocks[0].Right < 0)
                {
                    RenderSprite bottomWall = m_blockSurrounding[0], topWall = m_blockSurrounding[1];
                    m_blocks.RemoveAt(0);
                    m_blockSurrounding.RemoveAt(0);
                    m_blockSurrounding.RemoveAt(0);

                    Rectangle nextRect = GetNextTunnelRect(Game1.Difficulty, m_blocks[m_blocks.Count - 1]);



                    bottomWall.Position = new Vector2(nextRect.X, nextRect.Bottom  );
                    topWall.Position = new Vector2(nextRect.X, nextRect.Top  );
                    // Each recycled pair sits 0.001 deeper than the current last sprite, so depth
                    // keeps rising from left to right.
                    bottomWall.Depth = m_blockSurrounding.Last().Depth + 0.001f;
                    topWall.Depth = m_blockSurrounding.Last().Depth + 0.001f;

                    
                 
                    m_blockSurrounding.Add(bottomWall);
                    m_blockSurrounding.Add(topWall);
                    m_blocks.Add(nextRect);    
                }

            }
            // This check runs in every state, dead or alive, so losing the last life, or a "Kill",
            // ends the round on that frame.
            if (m_lives.Count == 0)
            {

                Game1.EndRound();
            }
        }

    }
}
