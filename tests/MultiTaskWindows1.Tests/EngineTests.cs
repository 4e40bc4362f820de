/*
 * Checks the game's rules through Game1's static state: difficulty and speed against the score,
 * milestone bursts, walking and popping the screen stacks, and the Renderer's timing, sprites,
 * animation, particles and sounds. Most tests build a GameRunner, push screens onto the half
 * chosen with GameControls.SetControl and step frames, reading and setting private fields by
 * reflection. Statics such as Score and the stacks outlive a test, so each test sets what it
 * reads.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Screens;
using Xunit;

namespace MultiTaskWindows1.Tests
{
    /// <summary>
    /// The rules the rounds rest on: difficulty and speed, score milestones, the screen
    /// stacks, and the Renderer library.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Reads a private field through RoundTests' helper; instance stays null for a static
        /// field.
        /// </summary>
        private static object Field(Type type, string name, object instance = null)
        {
            return RoundTests.Field(type, name, instance);
        }

        /// <summary>
        /// The total time is zero because Update reads only the elapsed part, giving one frame of
        /// the given length at the given speed.
        /// </summary>
        private static TimeTracker Tracker(double seconds, float speed)
        {
            TimeTracker t = new TimeTracker();
            t.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
            t.ModTimers(speed);
            return t;
        }

        /// <summary>
        /// Counts the calls the Game1 loop makes on it; its own flags are all false.
        /// </summary>
        private class Probe : Screen
        {
            /// <summary>
            /// How often the loop reached this screen; Clear zeroes them between phases of a test.
            /// </summary>
            public int Draws, Updates, Inputs;
            public Probe() : base(false, false, false) { }
            public override void Draw(TimeTracker gameTime) { Draws++; }
            public override void Update(TimeTracker gameTime) { Updates++; }
            public override void HandleInput(TimeTracker gameTime) { Inputs++; }
            public void Clear() { Draws = Updates = Inputs = 0; }
        }

        [Theory]
        [InlineData(0, true, 80, 10, 1.0)]      // Easy: score / 8
        [InlineData(5, false, 0, 36, 1.0)]      // Medium, Timer mode: 20 + (40 + score) / 2.5
        [InlineData(5, true, 250, 120, 1.0)]    // speed-up starts at 120
        [InlineData(5, true, 550, 240, 1.5)]
        [InlineData(10, false, 312, 360, 1.75)] // Hard, Timer mode: 40 + 40 / 5 + score
        [InlineData(10, true, 440, 480, 2.0)]
        [InlineData(10, true, 560, 600, 2.125)]
        public void DifficultyAndSpeedClimbWithTheScore(int mode, bool lives, float score, float difficulty, float speed)
        {
            // Mode, lives flag and score are all static, so each row sets all three before
            // Difficulty is read; the Medium Timer row traces as 20 + (40 + 0) / 2.5 = 36.
            Game1.DifficultyMode = mode;
            Game1.LivesModeOn = lives;
            Game1.Score = score;
            Assert.Equal(difficulty, Game1.Difficulty, 3);
            // CalcSpeedMod reads only statics; no window is needed. No finalizer, which would
            // clear Game.Instance under a running game.
            Game1 game = (Game1)RuntimeHelpers.GetUninitializedObject(typeof(Game1));
            GC.SuppressFinalize(game);
            // CalcSpeedMod is an instance method, hence the object; 2.125 must come out within
            // 0.0005.
            Assert.Equal(speed, game.CalcSpeedMod(), 3);
        }

        [Fact]
        public void ScoreMilestonesQueueBurstsOnTheirHalf()
        {
            using (GameRunner run = new GameRunner())
            {
                // Each case is old score, new score and bursts expected on the chosen half.
                // Crossing 10 queues 2, 25 queues 4, 50 and 100 queue 6. A jump from 9 to 30
                // crosses both 10 and 25 yet queues 2, and changes that start on a milestone or
                // cross none queue 0.
                float[][] cases = {
                    new float[] { 9, 10, 2 }, new float[] { 24, 25, 4 }, new float[] { 48, 52, 6 },
                    new float[] { 99.9f, 100.1f, 6 }, new float[] { 9, 30, 2 }, new float[] { 10, 24, 0 },
                    new float[] { 30, 49.9f, 0 }, new float[] { 50, 60, 0 } };
                foreach (bool left in new[] { true, false })
                {
                    foreach (float[] c in cases)
                    {
                        // Both counters are zeroed before each case so that each case is counted
                        // from zero.
                        typeof(Game1).GetField("m_iNumExplodeSpawn1", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                        typeof(Game1).GetField("m_iNumExplodeSpawn2", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                        // Chooses the half the score change belongs to; the other half's counter
                        // must stay at 0.
                        GameControls.SetControl(left, 0);
                        Game1.RespondScoreChange(c[0], c[1]);
                        Assert.Equal((int)c[2], (int)Field(typeof(Game1), left ? "m_iNumExplodeSpawn1" : "m_iNumExplodeSpawn2"));
                        Assert.Equal(0, (int)Field(typeof(Game1), left ? "m_iNumExplodeSpawn2" : "m_iNumExplodeSpawn1"));
                    }
                }
            }
        }

        [Fact]
        public void PopScreenKeepsTheScoreOnlyUnderPauseTimerOrErrorScreens()
        {
            using (GameRunner run = new GameRunner())
            {
                // The null entry is the control case: with no keeper pushed on the right half, the
                // pop resets the score to 0.
                Func<Screen>[] keepers = { () => new PauseScreen(), () => new TimedModeLayer(), () => new GenericErrScreen(0, true, "x"), null };
                foreach (Func<Screen> keeper in keepers)
                {
                    GameControls.SetControl(true, 0);
                    // The Probe becomes the left half's top, and the pop below removes it.
                    new Probe();
                    if (keeper != null)
                    {
                        GameControls.SetControl(false, 0); // on the other half's top
                        keeper();
                    }
                    // Set after the pushes, so only the pop can change it.
                    Game1.Score = 7;
                    GameControls.SetControl(true, 0);
                    Game1.PopScreen("");
                    Assert.Equal(keeper == null ? 0 : 7, Game1.Score);
                    if (keeper != null)
                    {
                        GameControls.SetControl(false, 0);
                        // Removes the keeper so the next iteration starts with the right half as
                        // it was.
                        Game1.PopScreen("");
                    }
                }
            }
        }

        [Theory]
        [InlineData(0.0f, 500, 600)]  // bottom centre
        [InlineData(0.25f, 1000, 300)] // right side
        [InlineData(0.5f, 500, 0)]    // top
        [InlineData(0.75f, 0, 300)]   // left side
        [InlineData(0.9f, 180, 600)]  // bottom, back toward the centre
        public void PerimeterPositionWalksRoundTheRectangle(float f, float x, float y)
        {
            // The fraction is a share of the 3200-unit perimeter, starting at the bottom centre
            // and heading right. 0.9 is 2880 units: 500 to the bottom-right corner, 600 up, 1000
            // across the top, 600 down the left side, then 180 along the bottom, giving (180,
            // 600).
            Assert.Equal(new Vector2(x, y), Game1.GetPerimeterPos(f, new Rectangle(0, 0, 1000, 600)));
            // Moving the rectangle shifts every point by its X and Y.
            Assert.Equal(new Vector2(x + 30, y + 20), Game1.GetPerimeterPos(f, new Rectangle(30, 20, 1000, 600)));
        }

        [Theory]
        [InlineData(5, 0.375f)]  // between the first two keys
        [InlineData(12, 0.5f)]   // flat segment
        [InlineData(50, 1.3f)]   // on a key
        [InlineData(200, 2f)]    // past the last key
        [InlineData(-10, 0f)]    // before the first key: extrapolated
        public void NumericTranslatorInterpolatesBetweenKeys(float input, float expected)
        {
            // Input 5 lies halfway between 0.25 and 0.5, giving 0.375. Input -10 continues the
            // first segment's slope of 0.025 a unit down to 0. Input 200 stays at the last key's 2
            // instead of continuing.
            NumericTranslator t = new NumericTranslator();
            t.AddVal(0, 0.25f);
            t.AddVal(10, 0.5f);
            t.AddVal(15, 0.5f);
            t.AddVal(50, 1.3f);
            t.AddVal(120, 2f);
            Assert.Equal(expected, t.GetVal(input), 4);
        }

        [Fact]
        public void ParentsAreReachedOnlyThroughTheScreenAbovesFlags()
        {
            using (GameRunner run = new GameRunner())
            {
                Game1.PreTimer = 1000000;
                GameControls.SetControl(true, 0);
                Probe game = new Probe();
                // With the stack as Probe then practice layer, the layer's flags let draw, update
                // and input all reach the Probe.
                new PracticeModeLayer();
                run.Step(5);
                Assert.True(game.Draws > 0 && game.Updates > 0 && game.Inputs > 0, "a practice layer passes everything down");

                GameControls.SetControl(true, 0);
                // A pause screen on top of the practice layer stops every call in five frames, so
                // the walk ends at the first screen whose flag is false.
                new PauseScreen();
                game.Clear();
                run.Step(5);
                Assert.Equal(0, game.Draws + game.Updates + game.Inputs);

                GameControls.SetControl(true, 0);
                Probe under = new Probe();
                // The error screen passes only Draw to the Probe beneath it, and that Probe's own
                // false flags keep the first Probe from being reached at all.
                new GenericErrScreen(0, true, "x");
                game.Clear();
                run.Step(5);
                Assert.True(under.Draws > 0, "the error screen shows what is beneath");
                Assert.Equal(0, under.Updates + under.Inputs);
                Assert.Equal(0, game.Draws + game.Updates + game.Inputs);
            }
        }

        [Fact]
        public void SplashStaysFiveSecondsThenPressStart()
        {
            using (GameRunner run = new GameRunner())
            {
                // MonoGame's private game clock gives the elapsed game time in seconds.
                FieldInfo gameTime = typeof(Game).GetField("_gameTime", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<double> seconds = () => ((GameTime)gameTime.GetValue(run.Game)).TotalGameTime.TotalSeconds;
                // Until 4.95 s both halves must still show the splash; the check waits until 5.3 s
                // for PressStartScreen, which leaves room for the truncated frame milliseconds
                // that stretch the countdown.
                while (seconds() < 4.95)
                {
                    run.AssertTops<SplashScreen>();
                    run.Step();
                }
                while (seconds() < 5.3)
                {
                    run.Step();
                }
                run.AssertTops<PressStartScreen>();
            }
        }

        [Fact]
        public void SpriteManagerDrawsHigherDepthOnTopAsQueued()
        {
            using (GameRunner run = new GameRunner())
            using (RenderTarget2D target = new RenderTarget2D(run.Game.GraphicsDevice, 8, 8))
            {
                GraphicsDevice device = run.Game.GraphicsDevice;
                // SceneRenderer's own batch, so the queued sprites are flushed the way the game
                // flushes them.
                SpriteBatch batch = (SpriteBatch)Field(typeof(SceneRenderer), "m_batch");
                RenderSprite high = SpriteManager.GetSprite("images/whitesquare", new Vector2(4, 4), 2);
                RenderSprite low = SpriteManager.GetSprite("images/whitesquare", new Vector2(4, 4), 1);
                high.SurfaceScale = low.SurfaceScale = new Vector2(8, 8);
                high.Color = Color.Red;
                low.Color = Color.Blue;

                device.SetRenderTarget(target);
                device.Clear(Color.White);
                batch.Begin();
                // The high sprite is queued first, so depth and not queue order must decide which
                // one ends on top.
                high.Draw(null);
                high.Color = Color.Lime; // a change after queuing shows next frame
                low.Draw(null);
                // Flushes the queued sprites into the open batch.
                SpriteManager.Draw(null, true);
                batch.End();
                device.SetRenderTarget(null);

                Color[] pixels = new Color[64];
                target.GetData(pixels);
                // Index 36 is row 4, column 4 of the 8-by-8 target. Red there shows that the
                // higher depth drew on top and that the colour was taken when the sprite was
                // queued.
                Assert.Equal(Color.Red, pixels[36]);
            }
        }

        [Fact]
        public void AnimationStepsFramesOnScaledTimeAndCompletesUnlessLooping()
        {
            using (GameRunner run = new GameRunner())
            {
                TimeTracker t = Tracker(0.15, 2); // 0.3 s a step
                Assert.Equal(0.3f, t.FractionOfSecond, 5);
                Assert.Equal(300, t.ElapsedMilli);
                Rectangle first = new Rectangle(0, 116, 58, 58);
                AnimatedRenderSprite once = new AnimatedRenderSprite("images/games/spinShootSprites2", 0.25f, false, first, 2, 2, 1);
                AnimatedRenderSprite loop = new AnimatedRenderSprite("images/games/spinShootSprites2", 0.25f, true, first, 2, 2, 1);
                // Each 0.3 s update passes one 0.25 s frame, so the one-shot sprite moves through
                // the other three 58-pixel cells from (0, 116) and holds the last one on the
                // fourth update, when it completes. The looping sprite wraps back to the first
                // cell instead.
                Point[] expected = { new Point(58, 116), new Point(0, 174), new Point(58, 174), new Point(58, 174) };
                for (int i = 0; i < 4; i++)
                {
                    once.Update(t);
                    loop.Update(t);
                    Assert.Equal(expected[i], once.GetRenderSprite().GetSpriteImage().Source.Location);
                    Assert.Equal(i == 3, once.AnimationComplete);
                }
                Assert.Equal(first.Location, loop.GetRenderSprite().GetSpriteImage().Source.Location);
                Assert.False(loop.AnimationComplete);
            }
        }

        [Fact]
        public void BurstParticlesLiveTheirLifeOnTheirOwnHalf()
        {
            ParticleManager.Initialize();
            ParticleEmitter emitter = new ParticleEmitter(new SpriteImage(null, new Rectangle(0, 0, 4, 4)), Vector2.Zero, 0, true, false,
                Color.Red, Color.Red, Color.Red, Color.Red, Vector2.Zero, 0, Vector2.Zero, 100, 100,
                10, 10, 0, 1, Vector2.Zero, 4, 4, 4, 4, 50);
            // The burst is made while the right half is current, so its particles go to the right
            // half only.
            ParticleManager.SetLeft(false);
            emitter.CreateBurst(80);
            TimeTracker t = Tracker(0.06, 1);
            for (int step = 1; step <= 2; step++)
            {
                ParticleManager.SetLeft(true);
                // Both halves get the same 0.06 s frame each step, and the left one stays empty
                // throughout.
                ParticleManager.Update(t);
                ParticleManager.SetLeft(false);
                ParticleManager.Update(t);
                Assert.Equal(0, RoundTests.Particles(true));
                // Of the 80 asked for, 50 remain after 0.06 s, and none remain after 0.12 s.
                Assert.Equal(step == 1 ? 50 : 0, RoundTests.Particles(false)); // 50 a burst at most
            }
        }

        [Fact]
        public void QueuedSoundsArePlayedAndClearedByUpdateInALaterGame()
        {
            // A game started after another in the same process, as every test but the first is.
            using (GameRunner first = new GameRunner())
            {
            }
            using (GameRunner run = new GameRunner())
            {
                IList queue = (IList)Field(typeof(SoundManager), "m_queue");
                // MonoGame's internal list of playing instances; its count rising shows that a
                // sound was started.
                IList playing = (IList)Field(typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool"), "_playingInstances");
                int before = playing.Count;
                GameControls.SetControl(true, 0);
                Game1.RespondScoreChange(9, 10); // queues a cheer
                Assert.Equal(1, queue.Count);
                // One frame's update both plays the queued sound and empties the queue.
                run.Step();
                Assert.Equal(0, queue.Count);
                Assert.True(playing.Count > before, "nothing is playing");
            }
        }
    }
}
