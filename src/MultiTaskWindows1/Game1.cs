/*
 * Runs a two-panel game in which the left and right sides each keep their own stack of Screen
 * objects. Each stack is updated and drawn into its own portrait render target, and the two
 * targets are then scaled side by side onto the back buffer. The static members act as a shared
 * hub that screens call to push and pop screens, mark readiness, change score and timers, and end
 * a round. GameControls.IsLeft decides which side's stack or flag a call touches, so a side must
 * be selected with GameControls.SetControl first. Update and Draw do this for each side in turn.
 * Once EndRound runs, normal screen updates stop: both panels show a shared final score, sprites
 * and prompts under a fading overlay until a press pops both stacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Renderer;
using Screens;
using MathTools;
using Microsoft.Xna.Framework.GamerServices;

namespace MultiTaskWindows1 {
    public class Game1 : Microsoft.Xna.Framework.Game {
        /// <summary>
        /// Static so that the static InitDestRect can read the preferred back-buffer size.
        /// </summary>
        private static GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        TimeTracker m_tUpdateTracker;
        TimeTracker m_tDrawTracker;
        /// <summary>
        /// Left-side screen stack: index 0 is the bottom and Last() is the active screen;
        /// m_stkScreens2 holds the right side the same way. Many members call Last() on both lists,
        /// so both must stay non-empty while the game runs.
        /// </summary>
        static List<Screen> m_stkScreens1;
        static List<Screen> m_stkScreens2;

        /// <summary>
        /// Elapsed milliseconds of the last 20 Draw calls, oldest first; avgDrawRate holds their
        /// integer mean.
        /// </summary>
        static List<int> Last20FramesDrawTimer;
        static int avgDrawRate;

        /// <summary>
        /// Set by ExitGame; Update calls Exit on its next run rather than exiting from inside a
        /// screen's code.
        /// </summary>
        static bool m_bExit;

        static float m_fScore;
        static int m_iDifficultyMode;
        static RenderTarget2D m_RenderTarget1;
        static RenderTarget2D m_RenderTarget2;

        /// <summary>
        /// While true, Update and Draw switch to the end-of-round view instead of running the
        /// screens, unless either stack's top is a GenericErrScreen.
        /// </summary>
        static bool m_bEndRound;
        static RenderSprite m_fade;

        /// <summary>
        /// Per-side ready flags, set by SetReady and read together by ReadyStart.
        /// </summary>
        static bool m_bScreen1Ready;
        static bool m_bScreen2Ready;

        /// <summary>
        /// Number of top entries to exchange between the two stacks at the start of the next
        /// Update; 0 means no exchange.
        /// </summary>
        static int m_iSwitchDepth;

        /// <summary>
        /// Back-buffer rectangles for the two render targets, computed by InitDestRect.
        /// </summary>
        static Rectangle m_renderTarget1Dest;
        static Rectangle m_renderTarget2Dest;

        static bool isTrial = true;

        /// <summary>
        /// GamerServicesComponent is registered so that Guide and Gamer.SignedInGamers, used for
        /// trial checks, purchases and messages, are available.
        /// </summary>
        public Game1() {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            Components.Add(new GamerServicesComponent(this));
            InitScreenRes();
        }

        /// <summary>
        /// Only the preferred size is set here; InitDestRect later reads these same preferred
        /// values to lay out the panels.
        /// </summary>
        void InitScreenRes() {
            if (GraphicsAdapter.DefaultAdapter.IsWideScreen) {
                graphics.PreferredBackBufferHeight = 720;
                graphics.PreferredBackBufferWidth = 1280;
            }
            else {
                graphics.PreferredBackBufferHeight = 768;
                graphics.PreferredBackBufferWidth = 1024;
            }
        }

        /// <summary>
        /// All static state is reset here before base.Initialize, which in XNA goes on to call
        /// LoadContent. LoadContent builds screens and sprites that need these lists and counters
        /// to exist already.
        /// </summary>
        protected override void Initialize() {
            m_tUpdateTracker = new TimeTracker();
            m_tDrawTracker = new TimeTracker();

            ControlManager.Initialize();
            VectorTools.Initialize();

            m_stkScreens1 = new List<Screen>();
            m_stkScreens2 = new List<Screen>();
            m_bExit = false;

            Last20FramesDrawTimer = new List<int>();
            avgDrawRate = 0;
            m_fScore = 0;
            // Mode 5 selects the middle formula in Difficulty.
            m_iDifficultyMode = 5;
            m_iSwitchDepth = 0;
            m_bEndRound = false;

            m_bScreen1Ready = false;
            m_bScreen2Ready = false;

            m_femmeSpritesLeft = new List<RenderSprite>();
            m_femmeSpritesRight = new List<RenderSprite>();
            m_FemmePositions = new List<Vector2>();
            m_FemmeRotTimer = new List<float>();
            m_iFemmeTimer = 0;

            m_sPlayMessage = "";

            m_iPreTimer = 0;
            m_iModeTimer = 0;
            m_fScreenScale = 1.0f;
            m_bPracticeEnabled = true;

            m_bLivesModeEnabled = true;

            m_game1 = "";
            m_game2 = "";

            base.Initialize();
        }

        public static bool PracticeModeEnabled {
            get { return m_bPracticeEnabled; }
            set { m_bPracticeEnabled = value; }
        }

        /// <summary>
        /// Setting the scale recomputes the destination rectangles at once, so it must not be set
        /// before LoadContent has created the render targets that InitDestRect reads.
        /// </summary>
        public static float ScreenScale {
            get { return m_fScreenScale; }
            set {
                m_fScreenScale = value;
                InitDestRect();
            }
        }

        protected override void LoadContent() {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            MediaPlayer.IsRepeating = false;

            SceneRenderer.SetGraphicsDevice(GraphicsDevice, graphics, spriteBatch, Content);
            SpriteManager.Initialize(GraphicsDevice, Content);
            SoundManager.Initialize(Content);

            ParticleManager.Initialize();
            // Each side renders into its own 480×640 portrait target, and InitDestRect scales both
            // to fit the back buffer.
            m_RenderTarget1 = new RenderTarget2D(GraphicsDevice, 480, 640);
            m_RenderTarget2 = new RenderTarget2D(GraphicsDevice, 480, 640);

            // The same three screens are constructed for each side, with GameControls pointed at
            // that side first, because static helpers such as PushScreen route by
            // GameControls.IsLeft.
            for (int i = 0; i < 2; i++) {
                GameControls.SetControl(i == 0, ControlManager.ActiveMenuIndex);
                new GameScreen();
                new PressStartScreen();
                new SplashScreen(5000);
            }

            // Four regions of one image sheet supply the title and three prompts. EndRound and
            // Update later move the share and purchase prompts to X = 8000 to keep them out of
            // view when they do not apply.
            m_gameOverText = SpriteManager.GetSprite("images/gameOverText", new Rectangle(0, 0, 256, 142), SceneRenderer.GetScreenDim() / 2.0f, 1000000);
            m_pressAReturn = SpriteManager.GetSprite("images/gameOverText", new Rectangle(0, 142, 145, 38), new Vector2(400, 370), 1000000);

            m_shareScore = SpriteManager.GetSprite("images/gameOverText", new Rectangle(0, 181, 190, 36), new Vector2(80, 370), 1000000);
            m_purchase = SpriteManager.GetSprite("images/gameOverText", new Rectangle(0, 218, 174, 37), new Vector2(400, 420), 1000000);
            m_scoreString = "";
            // A black full-screen quad whose Alpha, ramped by Update to at most 0.7, darkens both
            // panels during the end-of-round view.
            m_fade = SpriteManager.GetSprite("images/whitesquare", SceneRenderer.GetScreenDim() / 2.0f, DepthConsts.FADE_DEPTH);
            m_fade.SurfaceScale = SceneRenderer.GetScreenDim();
            m_fade.Color = Color.Black;

            List<string> musicTracks = new List<string>();
            musicTracks.Add("musicartist/bringemout");
            musicTracks.Add("musicartist/chrushedout");
            musicTracks.Add("musicartist/Drifted");
            musicTracks.Add("musicartist/droidmarch");
            musicTracks.Add("musicartist/Madmen");
            musicTracks.Add("musicartist/oncein");
            MusicPlayer.Mp3MusicPlayer.Initialize(musicTracks, true, true);

            // One emitter serves both sides; SpawnExplode moves it and fires a burst each time.
            m_explodeEmitter = new ParticleEmitter(SpriteManager.GetImage("images/particle"), new Vector2(),
                20000, true, true, Color.Red, Color.Orange, Color.Yellow, Color.Yellow,
                new Vector2(0, 200), 0.1f, new Vector2(), 1000, 1700,
                300.0f, 600.0f, 0.0f, MathHelper.TwoPi, new Vector2(), 5.0f, 50, 90.0f, 0.0f, 100);
            m_explodeEmitter.RandomizeColor = true;
            m_explodeSound = SoundManager.GetSoundEffect("sounds/explode"); 

            m_cheerSounds = new List<SoundEffect>();
            m_cheerSounds.Add(SoundManager.GetSoundEffect("sounds/freesound/cheer/18666__soundartist__curtain_call_16_1"));
            m_cheerSounds.Add(SoundManager.GetSoundEffect("sounds/freesound/cheer/18666__soundartist__curtain_call_16_2"));
            m_cheerSounds.Add(SoundManager.GetSoundEffect("sounds/freesound/cheer/18666__soundartist__curtain_call_16_3"));
            m_cheerSounds.Add(SoundManager.GetSoundEffect("sounds/freesound/cheer/18666__soundartist__curtain_call_16_4"));
            m_cheerSounds.Add(SoundManager.GetSoundEffect("sounds/freesound/cheer/18666__soundartist__curtain_call_16_5"));

            // Must run after the render targets exist, because it reads their size.
            InitDestRect();
        }

        /// <summary>
        /// Fits the two render targets side by side on the preferred back-buffer size, keeping
        /// their aspect ratio. It then shrinks them by m_fScreenScale toward the centre seam.
        /// </summary>
        public static void InitDestRect() {
            float sc = 1.0f;
            m_renderTarget1Dest = new Rectangle(0, 0, m_RenderTarget1.Width, m_RenderTarget1.Height);
            m_renderTarget2Dest = new Rectangle(m_RenderTarget1.Width, 0, m_RenderTarget1.Width, m_RenderTarget1.Height);

            Vector2 totalScreen = new Vector2(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

            // Compares one target's aspect with half the screen's. At 1024×768, half is 512/768 ≈
            // 0.667 < 0.75, so width limits: sc = 1024/960 ≈ 1.067, Y = 384 − 320·1.067 ≈ 42,
            // height 682, each panel 512 wide and the right panel at X = 512.
            if (m_RenderTarget1.Width / (float)m_RenderTarget1.Height > totalScreen.X / 2.0f / totalScreen.Y) {
                sc = totalScreen.X / (m_RenderTarget1.Width * 2);
                m_renderTarget1Dest.Y = (int)(totalScreen.Y / 2.0f - m_renderTarget1Dest.Height / 2 * sc);
                m_renderTarget2Dest.Y = m_renderTarget1Dest.Y;
                m_renderTarget1Dest.Height = (int)(m_RenderTarget1.Height * sc);
                m_renderTarget2Dest.Height = m_renderTarget1Dest.Height;
                m_renderTarget1Dest.Width = (int)(totalScreen.X / 2.0f);
                m_renderTarget2Dest.X = m_renderTarget1Dest.Width;
                m_renderTarget2Dest.Width = m_renderTarget1Dest.Width;
            }
            else {
                // At 1280×720, half is 640/720 ≈ 0.889, so height limits: sc = 720/640 = 1.125,
                // each panel 540×720, left at X = 640 − 540 = 100 and right at X = 640, leaving
                // bars at both outer edges.
                sc = totalScreen.Y / m_RenderTarget1.Height;
                m_renderTarget1Dest.Height = (int)totalScreen.Y;
                m_renderTarget2Dest.Height = m_renderTarget1Dest.Height;
                m_renderTarget1Dest.Width = (int)(m_renderTarget1Dest.Width * sc);
                m_renderTarget2Dest.Width = m_renderTarget1Dest.Width;
                m_renderTarget1Dest.X = (int)(totalScreen.X / 2.0f - m_renderTarget1Dest.Width);
                m_renderTarget2Dest.X = (int)(totalScreen.X / 2.0f);
            }

            //adjust for scaling
            m_renderTarget1Dest.X += (int)((1 - m_fScreenScale) * (m_renderTarget1Dest.Width));
            // The left panel's X has just moved right by its width loss, so its right edge stays
            // on the seam. Here both Y values move down by half the height loss to stay vertically
            // centred. With scale 0.9 and a 540×720 panel, X goes from 100 to 154, width becomes
            // 486 and still ends at 640, and Y grows by 36.
            m_renderTarget1Dest.Y += (int)((1 - m_fScreenScale) * m_renderTarget1Dest.Height) / 2;
            m_renderTarget2Dest.Y += (int)((1 - m_fScreenScale) * m_renderTarget2Dest.Height) / 2;
            m_renderTarget1Dest.Width = (int)(m_renderTarget1Dest.Width * m_fScreenScale);
            m_renderTarget1Dest.Height = (int)(m_renderTarget1Dest.Height * m_fScreenScale);
            m_renderTarget2Dest.Width = (int)(m_renderTarget2Dest.Width * m_fScreenScale);
            m_renderTarget2Dest.Height = (int)(m_renderTarget2Dest.Height * m_fScreenScale);

            // The left panel now ends one pixel past the seam; the right panel, drawn after it in
            // Draw, covers that column.
            m_renderTarget1Dest.Width += 1;
        }

        protected override void UnloadContent() {
        }

        /// <summary>
        /// Runs one frame: time and input first, then any pending stack swap and exit request, then
        /// either the end-of-round prompts or the per-side screen updates.
        /// </summary>
        protected override void Update(GameTime gameTime) {
            m_tUpdateTracker.Update(gameTime);
            float speed = CalcSpeedMod();
            // Update timers are scaled by the same difficulty-derived factor that Draw applies to
            // its own tracker.
            m_tUpdateTracker.ModTimers(speed);

            ControlManager.UpdateInput(gameTime);

            // Milliseconds is only the millisecond component of the elapsed TimeSpan; ReadyStart
            // resets this running total.
            m_iTimePassed += gameTime.ElapsedGameTime.Milliseconds;

            MusicPlayer.Mp3MusicPlayer.Update(m_tUpdateTracker, Guide.IsVisible);
            // Applies a SwitchScreens request by exchanging the top m_iSwitchDepth entries index
            // by index, which requires both stacks to be the same length. With depth 2 and three
            // screens per stack, indices 2 and 1 are exchanged.
            if (m_iSwitchDepth > 0) {
                for (int i = m_stkScreens1.Count - 1; i > m_stkScreens1.Count - 1 - m_iSwitchDepth; i--) {
                    Screen tmp = m_stkScreens1[i];
                    m_stkScreens1[i] = m_stkScreens2[i];
                    m_stkScreens2[i] = tmp;
                }
                m_iSwitchDepth = 0;
            }
            if (m_bExit) {
                Exit();
            }

            // End-of-round view. A GenericErrScreen on top of either stack suspends it, so the
            // error screen keeps running through the else branch.
            if (m_bEndRound && !(m_stkScreens1.Last() is GenericErrScreen) && !(m_stkScreens2.Last() is GenericErrScreen)) {
                // The fade grows by three times the tracker's FractionOfSecond each frame and is
                // held at 0.7; DrawFinalScore derives the text alpha from it.
                m_fade.Alpha += m_tUpdateTracker.FractionOfSecond * 3;
                if (m_fade.Alpha > 0.7f) {
                    m_fade.Alpha = 0.7f;
                }
                // A touch counts only if it is in the Pressed state and ControlManager reports its
                // id as a new press.
                TouchCollection tc = ControlManager.GetTouchCollectionRaw();
                bool touch = false;
                for (int i = 0; i < tc.Count; i++ ) {
                    TouchLocation tl = tc[i];
                    if (tl.State == TouchLocationState.Pressed) {
                        if (ControlManager.IsNewPress(tc[i].Id)) {
                            touch = true;
                        }
                    }
                }

                // A restart pops the top of both stacks. PopScreen acts on the side chosen by
                // GameControls, so control is switched left and then right, and each newly exposed
                // screen receives "Restart" through OnRegainFocus.
                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) || touch) {
                    GameControls.SetControl(true, ControlManager.ActiveMenuIndex);
                    PopScreen("Restart");
                    GameControls.SetControl(false, ControlManager.ActiveMenuIndex);
                    PopScreen("Restart");
                    m_bEndRound = false;
                    m_fade.Alpha = 0.0f;
                }

                // Both sides are visited, but ShowPurchaseScreen opens the marketplace only for
                // the left side, so it opens once; an account error still creates a
                // GenericErrScreen for each side.
                if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.X) && IsTrial()) {
                    GameControls.SetControl(true, ControlManager.ActiveMenuIndex);
                    ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
                    GameControls.SetControl(false, ControlManager.ActiveMenuIndex);
                    ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
                }

                // If the trial ends while this view is open, the purchase prompt is moved off to X
                // = 8000.
                if (m_purchase.Position.X < 1000 && !IsTrial()) {
                    m_purchase.Position = new Vector2(8000, 420);
                }

                // Checked every frame because sign-in and privileges can change while the view is
                // open.
                if (CanSendMessageToFriend()) {
                    m_shareScore.Position = new Vector2(100, 370);
                }
                else {
                    m_shareScore.Position = new Vector2(8000, 370);
                }

                if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B) && CanSendMessageToFriend()) {
                    SendMessageToFriend(m_sPlayMessage);
                }
            }
            else {
                // Normal play: each side is processed in turn with ParticleManager and
                // GameControls pointed at it, so static calls made by that side's screens land on
                // its own stack and state.
                for ( int i = 0; i < 2; i++ ) {
                    ParticleManager.SetLeft ( i == 0 );
                    List<Screen> screens = m_stkScreens1;
                    if (i == 1) { screens = m_stkScreens2; }
                    GameControls.SetControl ( i == 0, ControlManager.ActiveMenuIndex );
                    // Pending explosion bursts for this side fire one every 500 ms.
                    // RespondScoreChange adds to the count and zeroes the countdown, so the first
                    // burst fires on the next frame; adding 500 rather than resetting keeps the
                    // spacing even when a frame overshoots.
                    if (m_iNumExplodeSpawn1 > 0 && i == 0) {
                        m_iNextExplodeSpawn1 -= gameTime.ElapsedGameTime.Milliseconds;
                        if (m_iNextExplodeSpawn1 <= 0) {
                            m_iNextExplodeSpawn1 += 500;
                            m_iNumExplodeSpawn1 -= 1;
                            SpawnExplode();
                        }
                    }
                    else if (m_iNumExplodeSpawn2 > 0 && i == 1) {
                        m_iNextExplodeSpawn2 -= gameTime.ElapsedGameTime.Milliseconds;
                        if (m_iNextExplodeSpawn2 <= 0) {
                            m_iNextExplodeSpawn2 += 500;
                            m_iNumExplodeSpawn2 -= 1;
                            SpawnExplode();
                        }
                    }

                    // While the Guide overlay is visible, sound, timers, input, screen updates and
                    // particles are frozen; only SceneRenderer keeps updating.
                    if (!Guide.IsVisible) {
                        SoundManager.Update ( m_tUpdateTracker );
                        // PreTimer and ModeTimer are counted down only in the left side's pass, so
                        // once per frame, and only while that stack's top is the matching layer.
                        if ( i == 0 && screens.Last ( ) is PracticeModeLayer ) {
                            m_iPreTimer -= gameTime.ElapsedGameTime.Milliseconds;
                        }
                        if ( i == 0 && screens.Last ( ) is TimedModeLayer ) {
                            m_iModeTimer -= gameTime.ElapsedGameTime.Milliseconds;
                        }
                        // Input goes to the top screen first. Lower screens receive it only if the
                        // stack length is unchanged afterwards, because a push or pop would leave
                        // the walk pointing at the wrong entries. Each screen with
                        // HandleInputParent set passes input to the one beneath it, and the walk
                        // relies on some lower screen having the flag cleared before it passes
                        // index 0.
                        int bottomNum = screens.Count;
                        screens.Last ( ).HandleInput ( m_tUpdateTracker );
                        int iter = bottomNum - 1;
                        if ( bottomNum == screens.Count ) {
                            while ( screens[iter].HandleInputParent ) {
                                iter--;
                                screens[iter].HandleInput ( m_tUpdateTracker );
                            }
                        }
                        // Updates follow the same pattern using UpdateParent, without the length
                        // check, starting from the current top.
                        screens.Last ( ).Update ( m_tUpdateTracker );
                        iter = screens.Count - 1;
                        while ( screens[iter].UpdateParent ) {
                            iter--;
                            screens[iter].Update ( m_tUpdateTracker );
                        }


                        ParticleManager.Update ( m_tUpdateTracker );
                    }

                    SceneRenderer.Update ( m_tUpdateTracker );
                    
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Maps Difficulty to a speed factor: 1.0 up to 120, then rising 0.5 per 120 up to 240,
        /// 0.25 per 120 up to 480, and 0.125 per 120 beyond. For example, 240 gives 1.5, 480 gives
        /// 2.5 − 0.5 = 2.0, and 600 gives 3.0 − 0.75 − 0.125 = 2.125.
        /// </summary>
        public float CalcSpeedMod() {
            float diff = Difficulty;
            float speed = (Math.Max(120.0f, diff) / 120.0f - 1) * 0.5f + 1.0f;
            if ( diff > 240 ) {
                speed -= (diff - 240) / 120.0f * 0.25f;
            }            
            if (diff > 480) {
                speed -= (diff - 480) / 120.0f * 0.25f * 0.5f;
            }
            return speed;
        }

        /// <summary>
        /// Renders each side's stack into its own render target, then draws both targets onto the
        /// back buffer at the rectangles from InitDestRect.
        /// </summary>
        protected override void Draw(GameTime gameTime) {
            UpdateTimerInfo(gameTime);
            m_tDrawTracker.Update(gameTime);
            float speed = CalcSpeedMod();
            m_tDrawTracker.ModTimers(speed);

            GraphicsDevice.Clear(Color.DarkGray);
             // Draw the scene to all the render targets
            for ( int i = 0; i < 2; i++ ) {
                ParticleManager.SetLeft ( i == 0 );
                RenderTarget2D rt = m_RenderTarget1;
                if (i == 1) { rt = m_RenderTarget2; }
                List<Screen> screens = m_stkScreens1;
                if (i == 1) { screens = m_stkScreens2; }
                GraphicsDevice.SetRenderTarget(rt);
                GraphicsDevice.Clear(ClearOptions.Target, Color.White, 1, 0);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, SceneRenderer.GetBatchMatrix());
                // Same condition as in Update: the final score and fade are drawn into both panels
                // unless an error screen is on top of either stack.
                if (m_bEndRound && !(m_stkScreens1.Last() is GenericErrScreen) && !(m_stkScreens2.Last() is GenericErrScreen)) {
                    DrawFinalScore(i == 0, m_tDrawTracker);
                    m_fade.Draw(m_tDrawTracker);
                }
                // Walks down from the top while a screen lets its parent draw. Each exposed lower
                // screen is drawn in a fresh batch after SpriteManager flushes with false, and the
                // iter >= 0 check stops the walk at the bottom. The top screen itself is drawn
                // last.
                int iter = screens.Count - 1;
                while (iter >= 0 && screens[iter].DrawParent) {
                    iter--;
                    if (iter >= 0) {
                        SpriteManager.Draw(gameTime, false);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, SceneRenderer.GetBatchMatrix());
                        screens[iter].Draw(m_tDrawTracker);
                    }
                }
                // When the top screen lets its parent show, SpriteManager is flushed with true and
                // the batch restarted before the top screen draws.
                if (screens.Last().DrawParent) {
                    SpriteManager.Draw(gameTime, true);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, SceneRenderer.GetBatchMatrix());
                }
                screens.Last().Draw(m_tDrawTracker);
                // This side's particles, then a final SpriteManager flush, finish the target's
                // batch.
                ParticleManager.Draw(m_tDrawTracker);
                SpriteManager.Draw(gameTime, true);
                spriteBatch.End();
            }

            //Set the render target to the back buffer and draw the 
            // two render targets
            GraphicsDevice.SetRenderTarget(null);
            // Opaque blending copies both panels exactly as rendered; the rest of the back buffer
            // stays black.
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, SceneRenderer.GetBatchMatrix());
            spriteBatch.Draw(m_RenderTarget1, m_renderTarget1Dest, Color.White);
            spriteBatch.Draw(m_RenderTarget2, m_renderTarget2Dest, Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Keeps a rolling window of the last 20 frame times and their integer mean. With 19 frames
        /// of 16 ms and one of 17 ms, the sum 321 divides to 16. The list is never empty at the
        /// division because an entry was just added.
        /// </summary>
        private void UpdateTimerInfo(GameTime gameTime) {
            while (Last20FramesDrawTimer.Count >= 20) {
                Last20FramesDrawTimer.RemoveAt(0);
            }
            Last20FramesDrawTimer.Add(gameTime.ElapsedGameTime.Milliseconds);

            avgDrawRate = 0;
            foreach (int time in Last20FramesDrawTimer) {
                avgDrawRate += time;
            }
            avgDrawRate /= Last20FramesDrawTimer.Count();
        }

        /// <summary>
        /// Requests an exchange of the top two entries of both stacks; the exchange is applied at
        /// the start of the next Update, not here.
        /// </summary>
        public static void SwitchScreens(int depth) {
            m_iSwitchDepth = 2;
        }

        /// <summary>
        /// Adds s to the top of the stack of whichever side GameControls currently selects.
        /// </summary>
        public static void PushScreen(Screen s) {
            if (GameControls.IsLeft()) {
                m_stkScreens1.Add(s);
            }
            else {
                m_stkScreens2.Add(s);
            }
        }

        /// <summary>
        /// Both stacks must be non-empty, because both tops are inspected even when only one is
        /// popped. The score resets to 0 unless either top is a PauseScreen, TimedModeLayer or
        /// GenericErrScreen. The string s goes to the screen that regains focus.
        /// </summary>
        public static void PopScreen(string s) {
            if (m_stkScreens1.Last() is PauseScreen || m_stkScreens2.Last() is PauseScreen ||
                m_stkScreens1.Last() is TimedModeLayer || m_stkScreens2.Last() is TimedModeLayer ||
                m_stkScreens1.Last() is GenericErrScreen || m_stkScreens2.Last() is GenericErrScreen) {
            }
            else {
                Score = 0;
            }
            if (GameControls.IsLeft()) {
                // List.Remove deletes the first equal entry, so this pops the top only if that
                // instance does not also sit lower in the stack.
                m_stkScreens1.Remove(m_stkScreens1.Last());
                if (m_stkScreens1.Count > 0) {
                    m_stkScreens1.Last().OnRegainFocus(s);
                }
            }
            else {
                m_stkScreens2.Remove(m_stkScreens2.Last());
                if (m_stkScreens2.Count > 0) {
                    m_stkScreens2.Last().OnRegainFocus(s);
                }
            }
        }

        /// <summary>
        /// Returns the active screen on the selected side; Last throws on an empty stack.
        /// </summary>
        public static Screen PeekScreen() {
            if (GameControls.IsLeft()) {
                return m_stkScreens1.Last();
            }
            else {
                return m_stkScreens2.Last();
            }
        }

        /// <summary>
        /// Reads Guide.IsTrialMode each time it is called.
        /// </summary>
        public static bool IsTrial() {
            return Guide.IsTrialMode;
        }


        /// <summary>
        /// Finds the signed-in gamer on the controller's PlayerIndex, with a later match replacing
        /// an earlier one. Without a Live account that may purchase content, a GenericErrScreen
        /// explains the problem instead.
        /// </summary>
        public static void ShowPurchaseScreen(int controlIndex) {
            PlayerIndex playerIndex = ControlManager.GetPlayerIndex(controlIndex);

            SignedInGamer gamer = null;

            foreach (SignedInGamer sig in Gamer.SignedInGamers) {

                if (sig.PlayerIndex == playerIndex) {

                    gamer = sig;

                }

            }

            if (gamer == null || !gamer.IsSignedInToLive || !gamer.Privileges.AllowPurchaseContent) {
                new GenericErrScreen(controlIndex, true, "The controller you are trying\nto use is not using an account\nthat can purchase XBox Indie Games.\nPlease use an XBox Live account\ncapable of purchasing content.");
                return;

            }

            // Only the left side opens the marketplace, so Update's paired left and right calls
            // show it once.
            if (GameControls.IsLeft()) {
                Guide.ShowMarketplace(playerIndex);
            }
        }

        /// <summary>
        /// True only when the active menu controller's gamer is signed in to Live and communication
        /// is not Blocked; FriendsOnly and Everyone both pass.
        /// </summary>
        public static bool CanSendMessageToFriend() {
            PlayerIndex playerIndex = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);

            SignedInGamer gamer = null;

            foreach (SignedInGamer sig in Gamer.SignedInGamers) {
                if (sig.PlayerIndex == playerIndex) {
                    gamer = sig;
                }
            }

            if (gamer == null || !gamer.IsSignedInToLive || gamer.Privileges.AllowCommunication == GamerPrivilegeSetting.Blocked) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Repeats CanSendMessageToFriend's check so that a direct call shows an error screen
        /// instead of composing. Otherwise it opens the Guide's compose-message UI with the text
        /// and no preset recipients.
        /// </summary>
        public static void SendMessageToFriend(string text) {
            PlayerIndex playerIndex = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);

            SignedInGamer gamer = null;

            foreach (SignedInGamer sig in Gamer.SignedInGamers) {

                if (sig.PlayerIndex == playerIndex) {

                    gamer = sig;

                }

            }

            if (gamer == null || !gamer.IsSignedInToLive || gamer.Privileges.AllowCommunication == GamerPrivilegeSetting.Blocked) {
                new GenericErrScreen(ControlManager.ActiveMenuIndex, true, "The controller you are\ntrying to use is not using\nan account that can message\nother users.\nPlease use an XBox Live account\ncapable of messaging.");
                return;
            }

            Guide.ShowComposeMessage(ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex), text, null);
        }

        /// <summary>
        /// Only sets a flag; Update calls Exit at its next run.
        /// </summary>
        public static void ExitGame() {
            m_bExit = true;
        }

        public static float Score {
            get { return m_fScore; }
            set { m_fScore = value; }
        }

        public static int PreTimer {
            get { return m_iPreTimer; }
            set { m_iPreTimer = value; }
        }

        public static int ModeTimer {
            get { return m_iModeTimer; }
            set { m_iModeTimer = value; }
        }

        /// <summary>
        /// Timer mode (lives off) adds an offset of 40, from (int)(0.33334 × 120). Modes 0–4 give
        /// (offset + score)/8, modes 5–9 give 20 + (offset + score)/2.5, and mode 10 gives 40 +
        /// offset/5 + score. At the default mode 5 in lives mode, score 100 gives 60 and score 250
        /// gives 120, both still speed 1.0 in CalcSpeedMod.
        /// </summary>
        public static float Difficulty {
            get {
                int offsetIfTimer = 0;
                if (!m_bLivesModeEnabled) { offsetIfTimer = (int)(0.33334f * 120.0f); }
                if (m_iDifficultyMode < 5) { return (offsetIfTimer + m_fScore) / 8.0f; }
                if (m_iDifficultyMode < 10) { return 20.0f + (offsetIfTimer + m_fScore) / 2.5f; }
                return 40.0f + (offsetIfTimer / 5.0f + m_fScore) * 1.0f; 
            }
        }

        /// <summary>
        /// Wraps instead of clamping: 11 becomes 0 and −1 becomes 10, so stepping through the modes
        /// cycles over 0–10.
        /// </summary>
        public static int DifficultyMode {
            get { return m_iDifficultyMode; }
            set {
                m_iDifficultyMode = value;
                if (m_iDifficultyMode > 10) { m_iDifficultyMode = 0; }
                if (m_iDifficultyMode < 0) { m_iDifficultyMode = 10; }
            }
        }

        static RenderSprite m_gameOverText;
        static RenderSprite m_pressAReturn;
        static RenderSprite m_shareScore;
        static RenderSprite m_purchase;

        static string m_scoreString;
        static int m_iTimePassed;

        static string m_sPlayMessage;

        /// <summary>
        /// Freezes the round's score into the final-score text and sets up the end-of-round view,
        /// which Update and Draw show from the next frame for as long as m_bEndRound stays set.
        /// </summary>
        public static void EndRound() {
            m_bEndRound = true;
            m_fade.Alpha = 0;
            m_scoreString = "FINAL SCORE: " + (int)m_fScore;
            
            //Setup femmes
            m_femmeSpritesLeft.Clear();
            m_femmeSpritesRight.Clear();
            List<RenderSprite> femmes = new List<RenderSprite>();
            FillGals(femmes);
            // One sprite per 200/7 points, up to all seven: score 100 gives (int)(7 × 0.5) = 3,
            // score 200 or more gives 7, and scores below about 29 give none.
            int iNumFemmes = (int)(femmes.Count * Math.Min(1f, m_fScore / 200.0f));
            // The rectangle spans two screen widths so the sprites circle both panels;
            // DrawFinalScore shifts the right panel's copies back by one screen width.
            Rectangle perimeterRect = new Rectangle(0, 0, (int)(SceneRenderer.GetScreenDim().X) * 2, (int)(SceneRenderer.GetScreenDim().Y));
            m_FemmePositions.Clear();
            m_iFemmeTimer = 0;
            m_FemmeRotTimer.Clear();
            // Prompts that do not apply are parked at X = 8000, and Update keeps adjusting them
            // while the view is open.
            if (CanSendMessageToFriend()) {
                m_shareScore.Position = new Vector2(100, 370);
            }
            else {
                m_shareScore.Position = new Vector2(8000, 370);
            }

            if (IsTrial()) {
                m_purchase.Position = new Vector2(380, 420);
            }
            else {
                m_purchase.Position = new Vector2(8000, 420);
            }
            // Sprites are picked without replacement, so each one appears at most once. The right
            // panel gets its own RenderSprite with the same image, depth and scale, because the
            // two copies sit at different positions. Each pair is placed at fraction i/n around
            // the rectangle with a matching base rotation, its origin pushed 80 units down, and a
            // random 300–2000 period for its sway.
            for (int i = 0; i < iNumFemmes; i++) {
                int randFemme = (int)SceneRenderer.GetRand(0, femmes.Count);
                m_femmeSpritesLeft.Add(femmes[randFemme]);
                m_femmeSpritesRight.Add(new RenderSprite(m_femmeSpritesLeft[i].GetSpriteImage(), new Vector2(), m_femmeSpritesLeft[i].Depth));
                femmes.RemoveAt(randFemme);
                m_femmeSpritesRight[i].SurfaceScale = m_femmeSpritesLeft[i].SurfaceScale;
                m_femmeSpritesLeft[i].Origin += new Vector2(0, 80);
                m_femmeSpritesRight[i].Origin += new Vector2(0, 80);
                m_femmeSpritesLeft[i].Rotation = -MathHelper.TwoPi * i / iNumFemmes;
                m_femmeSpritesRight[i].Rotation = -MathHelper.TwoPi * i / iNumFemmes;
                m_FemmePositions.Add(GetPerimeterPos((float)i / iNumFemmes, perimeterRect));
                m_FemmeRotTimer.Add((int)SceneRenderer.GetRand(300, 2000));
            }

            // The shareable message names both minigames set through GameTypeName; only modes 0
            // and 10 add a difficulty word.
            m_sPlayMessage = "I just scored " + ( (int)m_fScore) + " in " + GameName + " playing the " ;
            m_sPlayMessage += m_game1 + " and " + m_game2 + " minigames. I was playing ";
            if (m_iDifficultyMode == 0) { m_sPlayMessage += "on Easy "; }
            else if (m_iDifficultyMode == 10) { m_sPlayMessage += "on Hard "; }
            if (LivesModeOn) {
                m_sPlayMessage += "in Lives Mode";
            }
            else {
                m_sPlayMessage += "in Timer Mode";
            }
            m_sPlayMessage += ". Think you can beat that?";
        }

        /// <summary>
        /// Maps f in [0, 1) to a point on r's edge. The path starts at the bottom centre and moves
        /// right, up the right side, left along the top, down the left side, and right back to the
        /// start. For a 1600×480 rectangle at the origin, the perimeter is 4160 and f = 0.25 gives
        /// 1040. That is past the 800 of the bottom half, so the point is on the right side at
        /// (1600, 480 − 240) = (1600, 240).
        /// </summary>
        public static Vector2 GetPerimeterPos(float f, Rectangle r) {
            float totalPerim = r.Width * 2 + r.Height * 2;
            Vector2 basePos = new Vector2(r.Center.X, r.Bottom);

            // The boundaries use integer halving of r.Width, so an odd width shifts them by half a
            // unit.
            if (f * totalPerim < r.Width / 2) { //Bottom Half
                basePos.X += f * totalPerim;
            }
            else if (f * totalPerim < r.Width / 2 + r.Height) { //Right side  
                basePos.X += r.Width / 2;
                basePos.Y -= (f * totalPerim - r.Width / 2f);
            }
            else if (f * totalPerim < r.Width / 2 + r.Width + r.Height) {//Top
                basePos.X += r.Width / 2f;            
                basePos.Y -= r.Height;
                basePos.X -= (f * totalPerim - r.Width / 2f - r.Height);
            }
            else if (f * totalPerim < r.Width / 2 + r.Width + r.Height * 2) {//Left
                basePos.X -= r.Width / 2f;            
                basePos.Y -= r.Height;
                basePos.Y += (f * totalPerim - r.Width*1.5f - r.Height);
            }
            else {//Bottom
                basePos.X -= r.Width / 2f;
                basePos.X += (f * totalPerim - r.Width * 1.5f - r.Height * 2);
            }

            return basePos;
        }

        /// <summary>
        /// Marks the selected side ready; ReadyStart returns true once both sides have called this.
        /// </summary>
        public static void SetReady() {
            if (GameControls.IsLeft()) {
                m_bScreen1Ready = true;
            }
            else {
                m_bScreen2Ready = true;
            }
        }

        /// <summary>
        /// Each call also zeroes m_iTimePassed, so the running total restarts from the last poll.
        /// </summary>
        public static bool ReadyStart() {
            m_iTimePassed = 0;
            return (m_bScreen1Ready && m_bScreen2Ready);
        }

        /// <summary>
        /// Clears both ready flags and leaves the end-of-round view with the overlay fully
        /// transparent.
        /// </summary>
        public static void ResetReady() {
            m_bScreen1Ready = false;
            m_bScreen2Ready = false;
            m_bEndRound = false;
            m_fade.Alpha = 0;
        }

        /// <summary>
        /// Called by Draw once per side, inside that side's batch. The two panels are drawn as
        /// halves of one picture: the score text, title and sprite circle straddle the seam, with
        /// the right panel's coordinates shifted one screen width left.
        /// </summary>
        public static void DrawFinalScore(bool isLeft, TimeTracker gameTime) {
            float scale = 0.7f;
            float w = SceneRenderer.GetStringWidth(fonts.ActiveBlinkerFont, m_scoreString) * scale;
            Vector2 pos = new Vector2(0, 300);
            if (isLeft) {
                // The sway timer advances only in the left call, so it advances once per frame.
                m_iFemmeTimer += gameTime.ElapsedMilli;
                // The text is centred on the seam: in the left panel it starts w/2 before the
                // right edge, and in the right panel at −w/2, so the two halves meet.
                pos.X = SceneRenderer.GetScreenDim().X - w / 2;
            }
            else {
                pos.X = -w/2;
            }
            for (int i = 0; i < m_femmeSpritesLeft.Count; i++ ) {
                if (isLeft) {
                    m_femmeSpritesLeft[i].Position = m_FemmePositions[i];
                    m_femmeSpritesLeft[i].Draw(gameTime);
                    m_femmeSpritesLeft[i].Rotation = -MathHelper.TwoPi * i / m_femmeSpritesLeft.Count;
                    // Sway is ±0.5 radians around the sprite's evenly spaced base angle; the base
                    // is reassigned each frame so the offset does not accumulate.
                    m_femmeSpritesLeft[i].Rotation += 0.5f * (float)Math.Sin(m_iFemmeTimer / m_FemmeRotTimer[i]);
                }
                else {
                    m_femmeSpritesRight[i].Position = m_FemmePositions[i] - new Vector2(SceneRenderer.GetScreenDim().X, 0);
                    m_femmeSpritesRight[i].Draw(gameTime);
                    // The left list's count is used for both lists, which EndRound fills to the
                    // same length.
                    m_femmeSpritesRight[i].Rotation = -MathHelper.TwoPi * i / m_femmeSpritesLeft.Count;
                    m_femmeSpritesRight[i].Rotation += 0.5f * (float)Math.Sin(m_iFemmeTimer / m_FemmeRotTimer[i]);
                }
            }
            Color color = Color.White;
            // The overlay's alpha runs from 0 to 0.7, so dividing by 0.7 maps it to 0–1 for the
            // text and prompts; at 0.35 they are half opaque.
            color.A = (byte)(m_fade.Alpha / 0.7f * 255);
            m_gameOverText.Alpha = m_fade.Alpha / 0.7f;
            m_pressAReturn.Alpha = m_gameOverText.Alpha;
            m_shareScore.Alpha = m_gameOverText.Alpha;
            m_purchase.Alpha = m_gameOverText.Alpha;
            // The left panel shows the return and purchase prompts and the right panel the share
            // prompt; the title is placed at the seam in each.
            if (isLeft) {                
                m_gameOverText.Position = new Vector2(SceneRenderer.GetScreenDim().X, 240);
                m_pressAReturn.Draw(gameTime);
                m_purchase.Draw(gameTime);
            }
            else {
                m_gameOverText.Position = new Vector2(0, 240);
                m_shareScore.Draw(gameTime);
            }
            m_gameOverText.Draw(gameTime);
            // Drawn one depth unit above the title.
            SceneRenderer.DrawString(fonts.ActiveBlinkerFont, m_scoreString, pos, color, new Vector2(scale), m_gameOverText.Depth + 1);
        }

        /// <summary>
        /// Parallel lists filled by EndRound: index i in each refers to the same sprite pair, its
        /// perimeter position, and its sway period in milliseconds.
        /// </summary>
        static List<RenderSprite> m_femmeSpritesLeft;
        static List<RenderSprite> m_femmeSpritesRight;
        static List<Vector2> m_FemmePositions;
        static int m_iFemmeTimer;
        static List<float> m_FemmeRotTimer;

        /// <summary>
        /// Index 0 returns the left panel's rectangle; any other value returns the right panel's.
        /// </summary>
        public static Rectangle GetSubScreenDestRect(int i) {
            if (i == 0) {
                return m_renderTarget1Dest;
            }
            return m_renderTarget2Dest;
        }

        static int m_iPreTimer;
        static int m_iModeTimer;

        static float m_fScreenScale;
        static bool m_bPracticeEnabled;

        /// <summary>
        /// The counts of pending bursts and the countdowns to the next one, in ms, are kept
        /// separately for the left (1) and right (2) sides.
        /// </summary>
        static ParticleEmitter m_explodeEmitter;
        static int m_iNextExplodeSpawn1;
        static int m_iNextExplodeSpawn2;
        static int m_iNumExplodeSpawn1;
        static int m_iNumExplodeSpawn2;

        static SoundEffect m_explodeSound;
        static List<SoundEffect> m_cheerSounds;
        
        /// <summary>
        /// Places the shared emitter at a random point at least 50 units inside the screen edges
        /// and fires 30 particles. It also queues the explosion sound with 0.65 and a random value
        /// from 0 to 0.8 as its further arguments.
        /// </summary>
        public static void SpawnExplode() {
            m_explodeEmitter.Position = new Vector2(SceneRenderer.GetRand(50f, SceneRenderer.GetScreenDim().X - 50f), SceneRenderer.GetRand(50f, SceneRenderer.GetScreenDim().Y - 50f));
            m_explodeEmitter.CreateBurst(30);
            SoundManager.AddSoundToPlay(m_explodeSound, 0.65f, SceneRenderer.GetRand(0, 0.8f)); 
        }

        /// <summary>
        /// Only the first matching threshold counts: crossing 10 queues 2 bursts, crossing 25
        /// queues 4, and otherwise a drop in score mod 50 queues 6, as happens when a multiple of
        /// 50 is passed. For example, 48 → 51 gives 1 &lt; 48 and so 6 bursts, while 5 → 30 gives 2
        /// because the 10 check wins.
        /// </summary>
        public static void RespondScoreChange(float oldScore, float newScore) {
            int iNumToEmit = 0;
            if (oldScore < 10 && newScore >= 10) {
                iNumToEmit = 2 ;
            }
            else if (oldScore < 25 && newScore >= 25) {
                iNumToEmit = 4;
            }
            else if (newScore % 50 < oldScore % 50) {
                iNumToEmit = 6;
            }
            // A cheer is chosen at random, and the bursts are credited to the selected side.
            if (iNumToEmit > 0) {
                SoundManager.AddSoundToPlay(m_cheerSounds[(int)SceneRenderer.GetRand(0, m_cheerSounds.Count())], 1.0f, 0); 
                if (GameControls.IsLeft()) {
                    m_iNextExplodeSpawn1 = 0;
                    m_iNumExplodeSpawn1 += iNumToEmit;
                }
                else {
                    m_iNextExplodeSpawn2 = 0;
                    m_iNumExplodeSpawn2 += iNumToEmit;
                }
            }            
        }    

        static bool m_bLivesModeEnabled;

        public static bool LivesModeOn {
            get { return m_bLivesModeEnabled; }
            set { m_bLivesModeEnabled = value; }
        }

        static String m_game1;
        static String m_game2;

        /// <summary>
        /// Write-only: stores the minigame name for the selected side, used in EndRound's message.
        /// </summary>
        public static String GameTypeName {
            set {
                if (GameControls.IsLeft()) {
                    m_game1 = value;
                }
                else {
                    m_game2 = value;
                }
            }
        }

        public static String GameName {
            get {
                return "'Can You Handle 2 At Once?'";
            }
        }

        /// <summary>
        /// Adds seven sprites cut from one sheet, each at depth 100000 minus a random amount up to
        /// 1 so their depths differ slightly; the fifth is narrowed to 75% width.
        /// </summary>
        public static void FillGals(List<RenderSprite> sprites) {
            sprites.Add(SpriteManager.GetSprite("images/galsSheet", new Rectangle(0, 1, 299, 460), new Vector2(), 100000 - SceneRenderer.GetRand(0, 1)));
            sprites.Add(SpriteManager.GetSprite("images/galsSheet", new Rectangle(297, 4, 221, 480), new Vector2(), 100000 - SceneRenderer.GetRand(0, 1)));
            sprites.Add(SpriteManager.GetSprite("images/galsSheet", new Rectangle(524, 15, 254, 486), new Vector2(), 100000 - SceneRenderer.GetRand(0, 1)));
            sprites.Add(SpriteManager.GetSprite("images/galsSheet", new Rectangle(778, 11, 232, 413), new Vector2(), 100000 - SceneRenderer.GetRand(0, 1)));
            sprites.Add(SpriteManager.GetSprite("images/galsSheet", new Rectangle(15, 498, 379, 505), new Vector2(), 100000 - SceneRenderer.GetRand(0, 1)));
            sprites.Add(SpriteManager.GetSprite("images/galsSheet", new Rectangle(410, 511, 307, 513), new Vector2(), 100000 - SceneRenderer.GetRand(0, 1)));
            sprites.Add(SpriteManager.GetSprite("images/galsSheet", new Rectangle(730, 545, 291, 472), new Vector2(), 100000 - SceneRenderer.GetRand(0, 1)));
            sprites[4].WidthScale *= .75f;
        }

        /// <summary>
        /// Moves the selected side's top screen onto the top of the other side's stack, leaving the
        /// source one shorter and the target one longer.
        /// </summary>
        public static void PopToOtherScreen() {
            if (GameControls.IsLeft()) {
                m_stkScreens2.Add(m_stkScreens1.Last());
                m_stkScreens1.Remove(m_stkScreens1.Last());
            }
            else {
                m_stkScreens1.Add(m_stkScreens2.Last());
                m_stkScreens2.Remove(m_stkScreens2.Last());
            }
        }
    }
}
