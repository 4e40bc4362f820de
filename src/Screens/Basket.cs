using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using MultiTaskWindows1;

using Renderer;

namespace Screens
{
    public class Basket : Screen
    {

        /// <summary>
        /// Builds sprites, sounds and tuning tables up front; m_controlHelpers is not created here,
        /// so InitControlHelpers (called from OnRegainFocus) has to run before the first Draw.
        /// </summary>
        public Basket()
            :base(false, false, false)
        {
            // Maps difficulty to the gap in milliseconds between fruit spawns: difficulty 0 gives
            // 4000 ms and 60 gives 600 ms, so higher difficulty spawns faster.
            m_spawnRates = new NumericTranslator();
            m_spawnRates.AddVal(0.0f, 4000.0f);
            m_spawnRates.AddVal(10.0f, 3000.0f);
            m_spawnRates.AddVal(20.0f, 2000.0f);
            m_spawnRates.AddVal(30.0f, 1200.0f);
            m_spawnRates.AddVal(60.0f, 600.0f);

            // Maps difficulty to fall speed in pixels per second; UpdateFruitSpeed reads it every
            // Update.
            m_fruitSpeeds = new NumericTranslator();
            m_fruitSpeeds.AddVal(0.0f, 250.0f);
            m_fruitSpeeds.AddVal(60.0f, 400.0f);

            //test the linear interpolation
            m_fruitSpeeds.GetVal(59.0f);
            m_fruitSpeeds.GetVal(60.0f);

            // Each spawned fruit picks one of these images at random.
            m_fruitImages = new List<SpriteImage>();
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(141, 0, 59, 72)));
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(207, 2, 48, 71)));
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(144, 73, 60, 70)));
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(208, 78, 45, 67)));
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(72, 190, 60, 60)));
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(139, 187, 52, 60)));
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(203, 184, 49, 71)));
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(35, 213, 31, 42)));
            m_fruitImages.Add(SpriteManager.GetImage("images/games/basketSprites", new Rectangle(0, 213, 31, 42)));

            m_iScore = 0;
            // Update awards points only once PreTimer reaches zero, and the first scored catch or
            // penalty replaces this label.
            if (Game1.PreTimer > 0)
            {
                m_scoreString = "Practice Mode";
            }
            else
            {
                m_scoreString = "Score: 0";
            }

            // The background is stretched to the full screen size.
            m_bg = SpriteManager.GetSprite("images/games/basketBg", SceneRenderer.GetCameraPosition(), 0.0f);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();

            RenderSprite sampleSprite = SpriteManager.GetSprite("images/games/basketSprites", new Rectangle(158, 371, 174, 142), new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, SceneRenderer.GetScreenDim().Y), 100.0f);
            // The same origin formula is applied to every animation frame and reapplied to
            // m_character each Update, so frames and character share one pivot.
            sampleSprite.Origin = new Vector2(0.0f, 0.7f * sampleSprite.SurfaceScale.Y / 2.0f);
            m_character = new SineModulatedSprite(sampleSprite, 1000, sampleSprite.WidthScale * 0.8f, sampleSprite.WidthScale, true);
            // Trace by source rectangle y: the two Adds give [371, 371], the two Insert(1) calls
            // give [371, 228, 228, 371], and Insert(2) gives [371, 228, 84, 228, 371], a
            // five-frame there-and-back sequence.
            m_animSprites = new List<RenderSprite>();
            sampleSprite = SpriteManager.GetSprite("images/games/basketSprites", new Rectangle(338, 371, 174, 142), new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, SceneRenderer.GetScreenDim().Y), 100.0f);
            sampleSprite.Origin = new Vector2(0.0f, 0.7f * sampleSprite.SurfaceScale.Y / 2.0f);
            m_animSprites.Add(sampleSprite);
            m_animSprites.Add(sampleSprite);
            sampleSprite = SpriteManager.GetSprite("images/games/basketSprites", new Rectangle(338, 228, 174, 142), new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, SceneRenderer.GetScreenDim().Y), 100.0f);
            sampleSprite.Origin = new Vector2(0.0f, 0.7f * sampleSprite.SurfaceScale.Y / 2.0f);
            m_animSprites.Insert(1, sampleSprite);
            m_animSprites.Insert(1, sampleSprite);
            sampleSprite = SpriteManager.GetSprite("images/games/basketSprites", new Rectangle(338, 84, 174, 142), new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, SceneRenderer.GetScreenDim().Y), 100.0f);
            sampleSprite.Origin = new Vector2(0.0f, 0.7f * sampleSprite.SurfaceScale.Y / 2.0f);
            m_animSprites.Insert(2, sampleSprite);
            // 5 * 100 = 500 ms already exceeds the 5 * 70 = 350 ms window Draw uses, so no chew
            // animation plays until the first catch resets the timer.
            m_iAnimTimer = m_animSprites.Count * 100;

            m_lives = new List<RenderSprite>();
            // Life icons reuse the last frame's image (rectangle y 84), 50 wide, placed at x = 50,
            // 100, 150 along y = 50.
            for (int i = 0; i < Basket.NUM_LIVES; ++i)
            {
                m_lives.Add(new RenderSprite(sampleSprite.GetSpriteImage(), new Vector2(50.0f, 50.0f), 1000.0f));
                m_lives[i].WidthScale = 50.0f;
                m_lives[i].Position = new Vector2(50 + 50*i, 50.0f);
            }

            m_fruit = new List<RenderSprite>();

            m_iTimer = 0;
            // The first fruit arrives after a random 400 to 700 ms; later gaps come from
            // m_spawnRates.
            m_iNextSpawn = (int)SceneRenderer.GetRand(400, 700);

            m_fGoalAngle = 0.0f;
            m_fSpeedDrop = 400.0f;

            m_splat = SoundManager.GetSoundEffect("sounds/basketSplat");
            m_chew = SoundManager.GetSoundEffect("sounds/basketChew");
            m_chew2 = SoundManager.GetSoundEffect("sounds/basketChew2");

            m_fGoalPoint = m_character.Sprite.Position.X;
        }

        /// <summary>
        /// Rebuilds the helper icon for whichever stick GameControls.IsLeft() reports, so running
        /// it again after a pause picks up a changed control side.
        /// </summary>
        public void InitControlHelpers()
        {
            m_controlHelpers = new List<RenderSprite>();
            Vector2 tempVect = new Vector2(70.0f, 140.0f);
            if (GameControls.IsLeft())
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftStick, 80.0f, tempVect, 2000.0f));
            }
            else
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightStick, 80.0f, tempVect, 2000.0f));
            }
            m_controlHelperText = "Catch Fruit";
        }

        /// <summary>
        /// Truncates the table value to whole milliseconds for the m_iNextSpawn countdown.
        /// </summary>
        private int GetSpawnRate(float difficulty)
        {
            return (int)m_spawnRates.GetVal(difficulty);
        }

        private void UpdateFruitSpeed(float difficulty)
        {
            m_fSpeedDrop = m_fruitSpeeds.GetVal(difficulty);
        }

        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_controlHelpers.Count; ++i)
            {
                m_controlHelpers[i].Draw(gameTime);
            }
            // The label sits 50 px right of and 20 px above the last helper icon, so the list must
            // not be empty.
            SceneRenderer.DrawString(fonts.ButtonTextFont, m_controlHelperText, m_controlHelpers.Last().Position + new Vector2(50.0f, -20.0f), Color.Black, 1100.0f);

            // Life icons and the fading lost-life icon appear only in the main phase, when neither
            // PreTimer nor ModeTimer is positive; the lost-life icon is hidden once no lives
            // remain.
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

            //dont let the animations go over each other
            m_iAnimTimer += gameTime.ElapsedMilli;
            // The frame index is elapsed ms / 70: for example, 150 ms picks index 2, and from 350
            // ms on the plain character returns. The timer advances here in Draw, so animation
            // timing follows draw calls.
            if (m_iAnimTimer < m_animSprites.Count*70)
            {
                // The frame copies the character's current scale, position and tilt so it appears
                // exactly in the character's place.
                m_animSprites[m_iAnimTimer / 70].SurfaceScale = m_character.Sprite.SurfaceScale;
                m_animSprites[m_iAnimTimer / 70].Position = m_character.Sprite.Position;
                m_animSprites[m_iAnimTimer / 70].Rotation = m_character.Sprite.Rotation;
                m_animSprites[m_iAnimTimer / 70].Draw(gameTime);
            }
            else
            {
                m_character.Draw(gameTime);
            }
            
            for (int i = 0; i < m_fruit.Count; ++i)
            {
                m_fruit[i].Draw(gameTime);
            }
            SceneRenderer.DrawString(fonts.ButtonTextFont, m_scoreString, new Vector2(200.0f, 40.0f), Color.Black, 1100.0f);
            m_bg.Draw(gameTime);
        }

        /// <summary>
        /// Displacement this frame is FractionOfSecond * f * SPEED_HORIZ; at f = 1 that is 1000 px
        /// per second. The goal angle 0.3 is the tilt Update eases toward.
        /// </summary>
        private void MoveLeft(float f, TimeTracker gameTime)
        {
            m_character.Sprite.Position += gameTime.FractionOfSecond * new Vector2(-f * Basket.SPEED_HORIZ, 0);
            m_fGoalAngle = 0.3f;
        }

        /// <summary>
        /// Mirrors MoveLeft with the opposite tilt.
        /// </summary>
        private void MoveRight(float f, TimeTracker gameTime)
        {
            m_character.Sprite.Position += gameTime.FractionOfSecond * new Vector2(f * Basket.SPEED_HORIZ, 0);
            m_fGoalAngle = -0.3f;
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Reset every frame so the character leans back upright as soon as the stick is
            // released.
            m_fGoalAngle = 0.0f;
            // 0.3 is the dead zone; above it, the deflection is raised to
            // GameControls.Sensitivity, so 0.5 with sensitivity 2 gives f = 0.25, or 250 px per
            // second. Both sides are checked, so if both pass 0.3 the moves add up and the right
            // tilt wins.
            if (GameControls.HoldingLeft() >= 0.3f)
            {
                float f = (float)(Math.Pow(GameControls.HoldingLeft(), GameControls.Sensitivity));
                MoveLeft(f, gameTime);
            }
            if (GameControls.HoldingRight() >= 0.3f)
            {
                float f = (float)(Math.Pow(GameControls.HoldingRight(), GameControls.Sensitivity));
                MoveRight(f, gameTime);
            }

            // Keeps the character's x at least 50 px from each screen edge, the same margin used
            // for fruit spawn positions.
            if (m_character.Sprite.Position.X < 50)
            {
                m_character.Sprite.Position = new Vector2(50, m_character.Sprite.Position.Y);
            }
            else if (m_character.Sprite.Position.X > SceneRenderer.GetScreenDim().X - 50)
            {
                m_character.Sprite.Position = new Vector2(SceneRenderer.GetScreenDim().X - 50, m_character.Sprite.Position.Y);
            }

            // Opens the pause screen when the active controller is disconnected or Start is
            // pressed.
            if (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                new PauseScreen();
            }
        }

        /// <summary>
        /// Helpers are rebuilt first in every case; "Exit" pops this screen with an empty string,
        /// "ExitForced" pops it passing "Exit", and "Kill" empties m_lives so the next Update calls
        /// Game1.EndRound.
        /// </summary>
        public override void OnRegainFocus(String applicatorInfo)
        {
            InitControlHelpers();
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
            // Difficulty is reread every frame, so fall speed and the next spawn gap follow it
            // live, and fruit already falling changes speed too.
            float difficulty = Game1.Difficulty;

            UpdateFruitSpeed(difficulty);

            // The lost-life icon loses 2 alpha per second, clamped at 0, while growing by 300
            // width units and spinning by 3 per second.
            if (m_lostLife != null && m_lostLife.Alpha > 0)
            {
                m_lostLife.Alpha -= gameTime.FractionOfSecond * 2.0f;
                if (m_lostLife.Alpha < 0)
                {
                    m_lostLife.Alpha = 0;
                }
                m_lostLife.WidthScale += gameTime.FractionOfSecond * 300.0f;
                m_lostLife.Rotation += gameTime.FractionOfSecond * 3.0f;
            }

            m_iTimer += gameTime.ElapsedMilli;
            m_iNextSpawn -= gameTime.ElapsedMilli;
            // Once the countdown drops below zero it is reset to the table gap rather than
            // carrying over the overshoot: at difficulty 30 the next fruit comes 1200 ms later.
            // New fruit starts at y = 0 with x in [50, width − 50].
            if (m_iNextSpawn < 0)
            {
                m_iNextSpawn = GetSpawnRate(difficulty);
                m_fruit.Add(new RenderSprite(m_fruitImages[(int)SceneRenderer.GetRand(0, m_fruitImages.Count)], new Vector2(SceneRenderer.GetRand(50, SceneRenderer.GetScreenDim().X - 50), 0.0f), 10.0f));
                //avoid randomly stacked objects for the sake of the player
                while (m_fruit.Count >= 2 && Math.Abs(m_fruit.Last().Position.X - m_fruit[m_fruit.Count - 2].Position.X) < 80)
                {
                    // Only x is rerolled, and only against the previous fruit, until the two are
                    // at least 80 px apart; an older fruit can still line up.
                    m_fruit.Last().Position = new Vector2(SceneRenderer.GetRand(50, SceneRenderer.GetScreenDim().X - 50), m_fruit.Last().Position.Y);
                }
            }

            if (m_fruit.Count > 0)
            {
                // Iterates backwards so RemoveAt(i) on a catch does not shift fruit not yet
                // visited.
                for (int i = m_fruit.Count - 1; i >= 0; --i)
                {
                    float oldY = m_fruit[i].Position.Y;
                    m_fruit[i].Position += gameTime.FractionOfSecond * new Vector2(0.0f, m_fSpeedDrop);

                    if (oldY <= SceneRenderer.GetScreenDim().Y - 70 && m_fruit[i].Position.Y > SceneRenderer.GetScreenDim().Y - 70)
                    {
                        // Caught when the horizontal gap is under half the character's width: with
                        // a width of 160, fruit within 80 px on either side counts.
                        if (Math.Abs(m_fruit[i].Position.X - m_character.Sprite.Position.X) < m_character.Sprite.WidthScale * 0.5f)
                        {
                            if (Game1.PreTimer <= 0)
                            {
                                // Receives the old and new score before the counters change.
                                Game1.RespondScoreChange(m_iScore, m_iScore + 1);

                                m_iScore++;
                                m_scoreString = "Score: " + m_iScore;
                                Game1.Score++;
                            }

                            // 70% chance of the first chew sound, otherwise the second at slightly
                            // lower volume.
                            if (SceneRenderer.GetRand(0.0f, 1.0f) < 0.7f)
                            {
                                SoundManager.AddSoundToPlay(m_chew, 0.7f, 0.0f, 0);
                            }
                            else
                            {
                                SoundManager.AddSoundToPlay(m_chew2, 0.6f, 0.0f, 0);
                            }
                            // Restarts the chew animation in Draw.
                            m_iAnimTimer = 0;
                            m_fruit.RemoveAt(i);
                        }
                    }
                    else if (m_fruit[i].Position.Y > SceneRenderer.GetScreenDim().Y + m_fruit[i].SurfaceScale.Y/2)
                    {
                        // A miss registers once the fruit is more than half its height past the
                        // bottom edge; the hurt particle is skipped when only one life remains.
                        if (m_lives.Count > 1)
                        {
                            GameControls.GenerateHurtParticle();
                        }
                        // In the main phase the last icon moves to m_lostLife for its fade; with
                        // only ModeTimer running, the loss is min(score, 10), so 7 becomes 0 and
                        // 25 becomes 15; in practice only the splat plays.
                        if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
                        {
                            if (m_lives.Count > 0)
                            {
                                m_lostLife = m_lives.Last();
                                m_lives.RemoveAt(m_lives.Count - 1);
                            }
                        }
                        else if(Game1.PreTimer <= 0)
                        {
                            int amt = Math.Min(m_iScore, 10);
                            m_iScore -= amt;
                            m_scoreString = "Score: " + m_iScore;
                            Game1.Score -= amt;
                        }
                        SoundManager.AddSoundToPlay(m_splat, 1.0f, 0.0f, 0);
                        // Every falling fruit is discarded on a miss, and the break is required
                        // because the loop would otherwise index the emptied list at i − 1.
                        m_fruit.Clear();
                        break;
                    }
                }
            }
            // Runs before the origin and tilt handling below, which then apply on top of its
            // result.
            m_character.Update(gameTime);

            //quick fix for the sake of anims
            m_character.Sprite.Origin = new Vector2(0.0f, 0.7f * m_character.Sprite.SurfaceScale.Y / 2.0f);

            // Eases toward the goal tilt at 2 per second and snaps within 0.03, so it settles
            // rather than stepping past the goal back and forth.
            if (m_fGoalAngle > m_character.Sprite.Rotation)
            {
                m_character.Sprite.Rotation += gameTime.FractionOfSecond * 2.0f;
            }
            else if (m_fGoalAngle < m_character.Sprite.Rotation)
            {
                m_character.Sprite.Rotation -= gameTime.FractionOfSecond * 2.0f;
            }
            if (Math.Abs(m_fGoalAngle - m_character.Sprite.Rotation) < 0.03f)
            {
                m_character.Sprite.Rotation = m_fGoalAngle;
            }

            // Outside the main phase, lives reach zero only through "Kill".
            if (m_lives.Count == 0)
            {
                Game1.EndRound();
            }
        }


        private SineModulatedSprite m_character;
        private List<RenderSprite> m_animSprites;
        /// <summary>
        /// Milliseconds since the last catch; Draw plays the chew frames while it is under 350.
        /// </summary>
        private int m_iAnimTimer;
        private List<RenderSprite> m_fruit;
        private int m_iTimer;
        /// <summary>
        /// Countdown in milliseconds to the next spawn.
        /// </summary>
        private int m_iNextSpawn;
        private int m_iScore;
        private string m_scoreString;
        /// <summary>
        /// Horizontal speed in px per second at full stick deflection.
        /// </summary>
        private const float SPEED_HORIZ = 1000.0f;
        private const int NUM_LIVES = 3;
        private float m_fSpeedDrop;
        private RenderSprite m_bg;
        private List<SpriteImage> m_fruitImages;
        private float m_fGoalAngle;
        private List<RenderSprite> m_lives;
        /// <summary>
        /// The most recently lost life icon, kept after removal from m_lives so Update and Draw can
        /// fade it out.
        /// </summary>
        private RenderSprite m_lostLife;
        private SoundEffect m_splat;
        private SoundEffect m_chew;
        private SoundEffect m_chew2;
        private NumericTranslator m_spawnRates;
        private NumericTranslator m_fruitSpeeds;

        //new control stuffs.
        private List<RenderSprite> m_controlHelpers;
        private float m_fGoalPoint;
        private string m_controlHelperText;
    }
}
