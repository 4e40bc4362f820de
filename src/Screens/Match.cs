/*
 * Runs a timed outfit-matching minigame. A randomly chosen target figure, made of head, body and
 * feet strips, stands on the left, and the player cycles their own figure's three strips on the
 * right until all three equal the target. PopulateParts cuts each part variant from one sprite
 * sheet and fills six parallel lists, so index i of every list is the same variant. HandleInput
 * moves the selection and cycles parts, then CompareOutfits checks for a match, which rerolls the
 * target, adds score and refills the countdown that Update drains; reaching zero ends the round.
 * InitControlHelpers must run before Draw, because Draw reads the list it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using MultiTaskWindows1;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Screens
{
    public class Match : Screen
    {
        /// <summary>
        /// Upper bound of the countdown. Update drains it by elapsed milliseconds times
        /// LoseTimerSpeed, so a full bar lasts 20 seconds at speed 1.0.
        /// </summary>
        const int MAX_TIMER = 20000;
        private RenderSprite m_bg;
        /// <summary>
        /// Parallel lists filled by PopulateParts: entry i of the three matcher lists and of the
        /// three player lists comes from the same sheet column, so equal indices mean the same
        /// variant.
        /// </summary>
        private List<RenderSprite> m_matcherSpritesHeads;
        private List<RenderSprite> m_matcherSpritesBodies;
        private List<RenderSprite> m_matcherSpritesFeet;
        private List<RenderSprite> m_playerSpritesHeads;
        private List<RenderSprite> m_playerSpritesBodies;
        private List<RenderSprite> m_playerSpritesFeet;
        private RenderSprite m_matcherHead;
        private RenderSprite m_matcherBody;
        private RenderSprite m_matcherFeet;
        private RenderSprite m_playerHead;
        private RenderSprite m_playerBody;
        private RenderSprite m_playerFeet;
        private RenderSprite m_highlight1;
        private RenderSprite m_highlight2;
        private RenderSprite m_highlight3;
        /// <summary>
        /// Selected row: 0 head, 1 body, 2 feet. HandleInput wraps it, and Draw uses it to pick
        /// which highlight is shown.
        /// </summary>
        private int m_iSelIndex;
        /// <summary>
        /// The player's current part indices into the player lists; the target's choices are kept
        /// only as sprites, not as indices.
        /// </summary>
        private int m_iHeadIndex;
        private int m_iBodyIndex;
        private int m_iFeetIndex;
        private RenderSprite m_timerSprite;
        private int m_iTimer;
        private SoundEffect m_matchSound;
        private SoundEffect m_clickSound;        
        private float m_fScore;
        private string m_scoreString;
        /// <summary>
        /// Maps Game1.Difficulty to the time bonus granted on each match.
        /// </summary>
        private NumericTranslator m_TimerSetters;

        /// <summary>
        /// Adds the difficulty-based bonus to the remaining time and clamps the result to
        /// MAX_TIMER, so a match with 5000 left and a 20000 bonus yields 20000, not 25000.
        /// </summary>
        private void SetTimer(float difficulty)
        {
            m_iTimer += (int)m_TimerSetters.GetVal(difficulty);
            m_iTimer = Math.Min(m_iTimer, MAX_TIMER);
        }

        /// <summary>
        /// Drain multiplier per elapsed millisecond: DifficultyMode below 5 gives 0.6, 5 to 9 gives
        /// 1.0, and 10 or more gives 1.3, so a full 20000 bar lasts about 33.3, 20 or 15.4 seconds.
        /// </summary>
        private float LoseTimerSpeed()
        {            
            if (Game1.DifficultyMode < 5) { return 0.6f; }
            else if(Game1.DifficultyMode <10){ return 1.0f; }
            else{ return 1.3f; }
        }
        /// <summary>
        /// Ignored while Game1.PreTimer is positive, which is the phase the constructor labels as
        /// practice. RespondScoreChange receives this screen's old and new totals before either
        /// running total is updated.
        /// </summary>
        private void AddScore(float f)
        {
            if (Game1.PreTimer > 0) { return; }
            Game1.RespondScoreChange(m_fScore, m_fScore + f);
            Game1.Score += f;
            m_fScore += f;
            m_scoreString = "Score: " + (int)m_fScore;
        }

        public Match()
            : base(false, false, false)
        {
            // Bonus table: difficulties 0 and 10 both map to 20000, a full bar, while difficulty
            // 120 maps to 2000.
            m_TimerSetters = new NumericTranslator();
            m_TimerSetters.AddVal(0, 20000);
            m_TimerSetters.AddVal(10, 20000);
            m_TimerSetters.AddVal(120, 2000);


            m_fScore = 0.0f;
            if (Game1.PreTimer > 0)
            {
                m_scoreString = "Practice Mode";
            }
            else
            {
                m_scoreString = "Score: 0";
            }
            m_iTimer = MAX_TIMER;
            // The background is centred and stretched to cover the whole screen.
            m_bg = SpriteManager.GetSprite("images/games/matchBg", SceneRenderer.GetScreenDim()/2.0f, 0);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();

            m_matcherSpritesHeads  = new List<RenderSprite>();
            m_matcherSpritesBodies = new List<RenderSprite>();
            m_matcherSpritesFeet = new List<RenderSprite>();
            m_playerSpritesHeads = new List<RenderSprite>();
            m_playerSpritesBodies = new List<RenderSprite>();
            m_playerSpritesFeet = new List<RenderSprite>();


            // Eight columns of the sheet, in two rows of four, each with its own x offset and
            // strip width. Every call appends one variant to all six lists, which gives eight
            // variants per part.
            PopulateParts(0, 0, 146 );
            PopulateParts(145, 0, 117 );
            PopulateParts(263, 0, 117 );
            PopulateParts(391, 0, 112 );
            PopulateParts(36, 177, 111 );
            PopulateParts(149, 177, 114 );
            PopulateParts(263, 177, 107);
            PopulateParts(380, 177, 120 );

            // Random starting indices. Indexing into the lists below relies on GetRand(0, Count),
            // once truncated, staying under Count.
            m_iHeadIndex = (int)SceneRenderer.GetRand(0, m_playerSpritesHeads.Count);
            m_iBodyIndex = (int)SceneRenderer.GetRand(0, m_playerSpritesBodies.Count);
            m_iFeetIndex = (int)SceneRenderer.GetRand(0, m_playerSpritesFeet.Count);

            m_playerHead = m_playerSpritesHeads[m_iHeadIndex];
            m_playerBody = m_playerSpritesBodies[m_iBodyIndex];
            m_playerFeet = m_playerSpritesFeet[m_iFeetIndex];

            // Target parts are picked independently of the player's, so the target may already
            // match at the start; no check runs until the player first changes a part.
            m_matcherHead = m_matcherSpritesHeads[(int)SceneRenderer.GetRand(0, m_matcherSpritesHeads.Count)];
            m_matcherBody = m_matcherSpritesBodies[(int)SceneRenderer.GetRand(0, m_matcherSpritesBodies.Count)];
            m_matcherFeet = m_matcherSpritesFeet[(int)SceneRenderer.GetRand(0, m_matcherSpritesFeet.Count)];

            // Each highlight sits on a player strip, 200 wide and as tall as the scaled strip.
            // Every variant of a part shares one position, so the highlights never need to move.
            // They also serve as the tap targets in HandleInput.
            m_highlight1 = SpriteManager.GetSprite("images/games/highlight", m_playerHead.Position, 80);
            m_highlight1.SurfaceScale = new Vector2(200, m_playerHead.SurfaceScale.Y);
            m_highlight2 = SpriteManager.GetSprite("images/games/highlight", m_playerBody.Position, 80);
            m_highlight2.SurfaceScale = new Vector2(200, m_playerBody.SurfaceScale.Y);
            m_highlight3 = SpriteManager.GetSprite("images/games/highlight", m_playerFeet.Position, 80);
            m_highlight3.SurfaceScale = new Vector2(200, m_playerFeet.SurfaceScale.Y);

            m_iSelIndex = 0;

            // The timer bar is the strip at y 475 of the sheet, 512 by 37, centred horizontally
            // 100 pixels from the top. Update rescales its width.
            m_timerSprite = SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(0, (474 + 1), 512, 37), new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, 100), 100);
            m_timerSprite.Color = Color.Lime;

            m_matchSound = SoundManager.GetSoundEffect("sounds/matchMatch");
            m_clickSound = SoundManager.GetSoundEffect("sounds/matchClick");
        }

        private List<RenderSprite> m_controlHelpers;
        string m_controlHelperText;
        /// <summary>
        /// Builds the stick and trigger prompts on the side that GameControls.IsLeft picks, with
        /// the label drawn next to the second prompt. OnRegainFocus calls this, not the
        /// constructor, and Draw calls Last() on this list, so it must run before the first Draw.
        /// </summary>
        public void InitControlHelpers()
        {
            m_controlHelpers = new List<RenderSprite>();
            Vector2 pos = new Vector2(70, 140);
            if (GameControls.IsLeft())
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftStick, 80, pos, 2000));
                pos += new Vector2(60, 0);
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.LeftTrigger, 50, pos, 2000));
            }
            else
            {
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightStick, 80, pos, 2000));
                pos += new Vector2(60, 0);
                m_controlHelpers.Add(ButtonCreator.GetButton(Buttons.RightTrigger, 50, pos, 2000));
            }

            m_controlHelperText = "Match";
        }


        /// <summary>
        /// Cuts one variant from column (xPos, yPos) of the match sheet: the head covers rows
        /// yPos+1 to yPos+78, the body starts at yPos+80 and runs 56 rows, and the feet start at
        /// yPos+137 and run 40 rows. Pieces are doubled in size and placed down from (120, 250):
        /// the body 133 lower and the feet 228 lower, since -2 + 2*117 - 4 = 228. Player copies
        /// reuse each matcher sprite's image, shifted 220 to the right.
        /// </summary>
        private void PopulateParts(int xPos, int yPos, int width)
        {
            Vector2 pos = new Vector2(120, 250);
            int headHeight = 79;
            int bodyHeight = 56;
            int feetHeight = 40;
            float scale = 2;

            m_matcherSpritesHeads.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(xPos, yPos + 1, width, headHeight - 1), pos, 100));
            m_matcherSpritesHeads.Last().SurfaceScale *= scale;

            m_matcherSpritesBodies.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(xPos, yPos + headHeight + 1, width, bodyHeight), pos + new Vector2(0, -1 + (scale * 68) - 2), 100));
            m_matcherSpritesBodies.Last().SurfaceScale *= scale;

            m_matcherSpritesFeet.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(xPos, yPos + headHeight + (bodyHeight + 1) + 1, width, feetHeight), pos + new Vector2(0, -2 + (scale * 117) - 4), 100));
            m_matcherSpritesFeet.Last().SurfaceScale *= scale;

            // Built from the matcher sprite's image so that CompareOutfits can compare player and
            // target parts by image.
            m_playerSpritesHeads.Add(new RenderSprite(m_matcherSpritesHeads.Last().GetSpriteImage(), m_matcherSpritesHeads.Last().Position + new Vector2(220, 0), 100));
            m_playerSpritesHeads.Last().SurfaceScale *= scale;

            m_playerSpritesBodies.Add(new RenderSprite(m_matcherSpritesBodies.Last().GetSpriteImage(), m_matcherSpritesBodies.Last().Position + new Vector2(220, 0), 100));
            m_playerSpritesBodies.Last().SurfaceScale *= scale;

            m_playerSpritesFeet.Add(new RenderSprite(m_matcherSpritesFeet.Last().GetSpriteImage(), m_matcherSpritesFeet.Last().Position + new Vector2(220, 0), 100));
            m_playerSpritesFeet.Last().SurfaceScale *= scale;

        }
        
        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_controlHelpers.Count; i++)
            {
                m_controlHelpers[i].Draw(gameTime);
            }
            // The label is drawn 50 right of and 20 above the last prompt; this fails if
            // InitControlHelpers has not filled the list.
            SceneRenderer.DrawString(fonts.DEFAULT, m_controlHelperText, m_controlHelpers.Last().Position + new Vector2(50, -20), Color.Black, 1100);
            
            m_bg.Draw(gameTime);
            m_matcherHead.Draw(gameTime);
            m_matcherBody.Draw(gameTime);
            m_matcherFeet.Draw(gameTime);
            m_playerHead.Draw(gameTime);
            m_playerBody.Draw(gameTime);
            m_playerFeet.Draw(gameTime);
            // Only the selected row's highlight is drawn.
            if (m_iSelIndex == 0) { m_highlight1.Draw(gameTime); }
            if (m_iSelIndex == 1) { m_highlight2.Draw(gameTime); }
            if (m_iSelIndex == 2) { m_highlight3.Draw(gameTime); }
            SceneRenderer.DrawString(fonts.DEFAULT, m_scoreString, new Vector2(200, 40), Color.Black, 1100); 
            // The bar shows only once both the pre and mode timers have run out, the same
            // condition under which Update drains it.
            if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
            {
                m_timerSprite.Draw(gameTime);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            //if pressed start
            if (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                // Pause opens when the active controller is disconnected as well as when Start is
                // pressed.
                new PauseScreen();
            }

            // Down and up step the selected row with wrap-around: down from feet returns to head,
            // and up from head goes to feet.
            if (GameControls.PressedDown())
            {
                m_iSelIndex++;
                if (m_iSelIndex > 2) { m_iSelIndex = 0; }
            }
            else if (GameControls.PressedUp())
            {
                m_iSelIndex--;
                if (m_iSelIndex < 0) { m_iSelIndex = 2; }
            }
            // A tap selects that row and also counts as activation below. If several highlights
            // report a tap, the last one checked wins.
            bool touched = false;
                
            if (GameControls.TappedRect(m_highlight1))
            {
                m_iSelIndex = 0;
                touched = true;
            }
           
            if (GameControls.TappedRect(m_highlight2))
            {
                m_iSelIndex = 1;
                touched = true;
            }
           
            if (GameControls.TappedRect(m_highlight3))
            {
                m_iSelIndex = 2;
                touched = true;
            }
               
            if (GameControls.PressActivate()|| touched)
            {
                // The third argument is -0.5, 0 or 0.5 for head, body and feet, so each row gives
                // a different click.
                SoundManager.AddSoundToPlay(m_clickSound, 0.4f, (m_iSelIndex-1) * 0.5f, 0);
                
                // Activation advances the selected part to the next variant and wraps after the
                // last; with eight variants, index 7 goes back to 0.
                if (m_iSelIndex == 0)
                {
                    m_iHeadIndex++;
                    if (m_iHeadIndex >= m_playerSpritesHeads.Count) { m_iHeadIndex = 0; }
                }
                else if (m_iSelIndex == 1)
                {
                    m_iBodyIndex++;
                    if (m_iBodyIndex >= m_playerSpritesBodies.Count) { m_iBodyIndex = 0; }
                }
                else
                {
                    m_iFeetIndex++;
                    if (m_iFeetIndex >= m_playerSpritesFeet.Count) { m_iFeetIndex = 0; }
                }
                // All three sprites are reassigned, though only one index changed, and the outfit
                // is then checked against the target.
                m_playerHead = m_playerSpritesHeads[m_iHeadIndex];
                m_playerBody = m_playerSpritesBodies[m_iBodyIndex];
                m_playerFeet = m_playerSpritesFeet[m_iFeetIndex];
                CompareOutfits();

            }

        }

        /// <summary>
        /// Reacts to the string handed back when this screen regains focus. The helpers are rebuilt
        /// first, so they follow any change to the left or right setting. "Exit" pops this screen,
        /// "ExitForced" pops it and passes "Exit" on, and "Kill" sets the timer negative, so the
        /// next Update that drains it calls EndRound.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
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
                m_iTimer = -1;
            }
        }

        /// <summary>
        /// A match needs all three player parts to share the target's images. It picks a fresh
        /// random target, which can equal the one just matched, plays the match sound, adds 5
        /// points (none in practice) and refills time through SetTimer.
        /// </summary>
        private void CompareOutfits()
        {
            if (m_playerHead.GetSpriteImage() == m_matcherHead.GetSpriteImage() && m_playerBody.GetSpriteImage() == m_matcherBody.GetSpriteImage() && m_playerFeet.GetSpriteImage() == m_matcherFeet.GetSpriteImage())
            {
                m_matcherHead = m_matcherSpritesHeads[(int)SceneRenderer.GetRand(0, m_matcherSpritesHeads.Count)];
                m_matcherBody = m_matcherSpritesBodies[(int)SceneRenderer.GetRand(0, m_matcherSpritesBodies.Count)];
                m_matcherFeet = m_matcherSpritesFeet[(int)SceneRenderer.GetRand(0, m_matcherSpritesFeet.Count)];
                
                SoundManager.AddSoundToPlay(m_matchSound, 0.6f, 0, 0);
                AddScore(5);
                SetTimer(Game1.Difficulty);
            }
        }
        /// <summary>
        /// The countdown runs only after the pre and mode timers reach zero.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (Game1.PreTimer <= 0 && Game1.ModeTimer <= 0)
            {
                // The truncating cast drops fractions each frame, so a fast frame rate loses a
                // little less time.
                m_iTimer -= (int)(LoseTimerSpeed() * gameTime.ElapsedMilli);
                if (m_iTimer > 0)
                {
                    // Width is the remaining time divided by 50, so a full 20000 gives 400 and
                    // 5000 gives 100, while the height stays 40. The resize is skipped at zero or
                    // below, so the bar keeps its last positive width.
                    m_timerSprite.SurfaceScale = new Vector2(m_iTimer / 50.0f, 40);
                }
                if (m_iTimer <= 0)
                {
                    // Called on every frame the drained timer is at zero or below, including after
                    // a Kill.
                    Game1.EndRound();
                }
            }

        }
    }
}
