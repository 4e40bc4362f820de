/*
 * Plays a real Game1 through GameRunner key presses and frame steps, and reads private state by
 * reflection to check pausing, the round-end overlay, score feedback, the music queue and error
 * screens. Most tests first reach Super Flier on both halves through StartSuperFliers, then press
 * keys as a player would and check which screens are on top. Tests that sign in a gamer or
 * redirect Console.Out undo both in finally blocks, so the next test starts with nobody signed in
 * and the usual console.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Renderer;
using Screens;
using Xunit;

namespace MultiTaskWindows1.Tests
{
    /// <summary>
    /// Played through a real Game1: pause, round end, score feedback, music and the
    /// error screen.
    /// </summary>
    public class RoundTests
    {
        /// <summary>
        /// Covers public and non-public, static and instance members, so one flag set finds both
        /// Game1's static fields and a screen's own fields.
        /// </summary>
        private const BindingFlags ANY = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;

        /// <summary>
        /// Reads a field by reflection; leaving instance null reads a static field, as the Game1
        /// and ParticleManager lookups do.
        /// </summary>
        internal static object Field(Type type, string name, object instance = null)
        {
            return type.GetField(name, ANY).GetValue(instance);
        }

        /// <summary>
        /// Counts the live particles on one half: m_left for the left, m_right for the right.
        /// </summary>
        internal static int Particles(bool left)
        {
            return ((IList)Field(typeof(ParticleManager), left ? "m_left" : "m_right")).Count;
        }

        /// <summary>
        /// The static flag Game1 keeps while the round-end overlay is up.
        /// </summary>
        private static bool EndRoundShown()
        {
            return (bool)Field(typeof(Game1), "m_bEndRound");
        }

        /// <summary>
        /// From the start to Super Flier on both halves (grid slot 1, the right of the random
        /// tile): past the splash, Start, each stick right, X and A, then Ready. Practice is
        /// switched off as the Settings menu would, so the round starts at once.
        /// </summary>
        private static void StartSuperFliers(GameRunner run, bool timerMode = false)
        {
            Game1.PracticeModeEnabled = false;
            run.Until(() => run.Top(true) is PressStartScreen, 600);
            run.Hold("Escape");
            // Escape skips the press-start screen and leads to the tile grid.
            run.AssertTops<GameScreen>();
            if (timerMode)
            {
                // Tab chooses Timer mode on the grid before any tile is picked, and the assert
                // confirms that Lives mode is now off.
                run.Hold("Tab");
                Assert.False(Game1.LivesModeOn);
            }
            // d and Right move each half's selection one slot to the right, and space and Return
            // select there.
            run.Hold("d");
            run.Hold("Right");
            run.Hold("space");
            run.Hold("Return");
            // Waits for both instruction screens, then Return presses Ready.
            run.Until(() => run.Top(true) is ControlScreen && run.Top(false) is ControlScreen, 300);
            run.Hold("Return");
            if (timerMode)
            {
                // In Timer mode the countdown layer sits above the game, so the game is not on
                // top.
                run.AssertTops<TimedModeLayer>();
            }
            else
            {
                run.AssertTops<Superguy>();
            }
        }

        [Fact]
        public void PauseKeepsScoreOffersPurchaseAndLeavesToTheGrid()
        {
            using (StringWriter console = new StringWriter())
            using (GameRunner run = new GameRunner())
            {
                TextWriter oldOut = Console.Out;
                try
                {
                    StartSuperFliers(run);
                    // Waits for a score above zero, so the check below can show it held steady
                    // rather than staying at zero.
                    run.Until(() => Game1.Score > 0.5f, 200);

                    run.Hold("Escape");
                    run.AssertTops<PauseScreen>();
                    float score = Game1.Score;
                    run.Step(30);
                    Assert.Equal(score, Game1.Score);

                    run.Hold("Return"); // Unpause
                    run.AssertTops<Superguy>();
                    // Uses >= because play resumes within the same step.
                    Assert.True(Game1.Score >= score, "score lost on unpause");
                    run.Until(() => Game1.Score > score + 0.1f, 100);

                    // A gamer who may purchase: the store opens, no error screen.
                    SignedInGamer gamer = new SignedInGamer { PlayerIndex = PlayerIndex.One, IsSignedInToLive = true };
                    // With purchase allowed, the menu opens the store and shows no error screen.
                    gamer.Privileges.AllowPurchaseContent = true;
                    Gamer.SignedInGamers.Add(gamer);
                    // Output is captured only from here, so the Marketplace text has to come from
                    // this purchase.
                    Console.SetOut(console);
                    run.Hold("Escape");
                    // Escape pauses again, and s moves down to Purchase.
                    run.Hold("s");
                    run.Hold("Return"); // Purchase
                    run.AssertTops<PauseScreen>();
                    Assert.Contains("Marketplace", console.ToString());

                    // A second s moves down to Return to Level Select.
                    run.Hold("s");
                    run.Hold("Return"); // Return to Level Select
                    run.AssertTops<GameScreen>();
                }
                finally
                {
                    // Restored even when an assert fails, so later tests don't run with a captured
                    // console or a signed-in gamer.
                    Console.SetOut(oldOut);
                    Gamer.SignedInGamers.Clear();
                }
            }
        }

        [Fact]
        public void RoundEndOverlayPurchasesSharesAndReturnsToTheGrid()
        {
            using (StringWriter console = new StringWriter())
            using (GameRunner run = new GameRunner())
            {
                TextWriter oldOut = Console.Out;
                try
                {
                    StartSuperFliers(run, timerMode: true);
                    run.Until(() => Game1.Score > 1, 200);
                    // The two-minute countdown, cut short.
                    Game1.ModeTimer = 200;
                    // Waits up to 120 frames for the shortened countdown to end the round.
                    run.Until(EndRoundShown, 120);
                    float score = Game1.Score;
                    // The overlay shows the score cut to a whole number, so 3.7 is shown as FINAL
                    // SCORE: 3.
                    Assert.Equal("FINAL SCORE: " + (int)score, Field(typeof(Game1), "m_scoreString"));
                    run.Step(20);
                    // The score must not change after the round has ended.
                    Assert.Equal(score, Game1.Score);

                    // X while a trial, with nobody signed in: an error on each half.
                    run.Hold("space");
                    run.AssertTops<GenericErrScreen>();
                    // Return clears both error screens, and the overlay is still up.
                    run.Hold("Return");
                    run.AssertTops<Superguy>();
                    Assert.True(EndRoundShown());

                    // B with a gamer who may message: the score is shared.
                    SignedInGamer gamer = new SignedInGamer { PlayerIndex = PlayerIndex.One, IsSignedInToLive = true };
                    gamer.Privileges.AllowCommunication = GamerPrivilegeSetting.Everyone;
                    Gamer.SignedInGamers.Add(gamer);
                    Console.SetOut(console);
                    // BackSpace acts as B. The shared text holds the whole-number score, each
                    // half's game and the mode.
                    run.Hold("BackSpace");
                    Assert.Contains("I just scored " + (int)score + " in ", console.ToString());
                    Assert.Contains("Super Flier and Super Flier minigames", console.ToString());
                    Assert.Contains("in Timer Mode", console.ToString());

                    run.Hold("Return");
                    run.AssertTops<GameScreen>();
                    Assert.False(EndRoundShown());
                    // Leaving to the grid clears the overlay and resets the score to 0.
                    Assert.Equal(0, Game1.Score);
                }
                finally
                {
                    Console.SetOut(oldOut);
                    Gamer.SignedInGamers.Clear();
                }
            }
        }

        [Fact]
        public void CrossingTenCheersAndBurstsOnThatHalfOnly()
        {
            using (GameRunner run = new GameRunner())
            {
                StartSuperFliers(run);
                GameControls.SetControl(true, 0);
                Screen left = Game1.PeekScreen();
                // At 9.99, the score from the next frame's time crosses 10 on the left half only.
                left.GetType().GetField("m_fScore", ANY).SetValue(left, 9.99f);

                int maxLeft = 0, maxRight = 0;
                bool cheered = false;
                object[] cheers = ((IList)Field(typeof(Game1), "m_cheerSounds")).Cast<object>().ToArray();
                // The audio library's internal list of playing sound instances; each one counts as
                // a cheer when its _effect is one of Game1's cheer sounds.
                IList playing = (IList)Field(typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool"), "_playingInstances");
                // Particles die over time, so the largest count over 60 frames is kept.
                for (int i = 0; i < 60; i++)
                {
                    run.Step();
                    maxLeft = Math.Max(maxLeft, Particles(true));
                    maxRight = Math.Max(maxRight, Particles(false));
                    cheered |= playing.Cast<object>().Any(s => cheers.Contains(Field(typeof(SoundEffectInstance), "_effect", s)));
                }
                Assert.True(cheered, "no cheer played");
                // Two bursts of 30, 500 ms apart, each living 1 to 1.7 s.
                Assert.True(maxLeft >= 60, "left particles " + maxLeft);
                // Fewer than 30 particles on the right half means not even one burst played there.
                Assert.True(maxRight < 30, "right particles " + maxRight);
            }
        }

        [Fact]
        public void MusicPlaysTheTracksOneAfterAnother()
        {
            using (GameRunner run = new GameRunner())
            {
                // The queue starts on its first track and is playing when the game starts.
                Assert.Equal("musicartist/bringemout", MediaPlayer.Queue.ActiveSong.Name);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // Each placeholder track is 3 s long.
                run.Until(() => MediaPlayer.Queue.ActiveSong.Name != "musicartist/bringemout", 400);
                Assert.Equal("musicartist/chrushedout", MediaPlayer.Queue.ActiveSong.Name);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }
        }

        [Fact]
        public void ErrorScreenFromPausePurchaseIsDismissedAndPlayGoesOnWithTheScore()
        {
            using (GameRunner run = new GameRunner())
            {
                StartSuperFliers(run);
                run.Until(() => Game1.Score > 0.5f, 200);
                run.Hold("Escape");
                float score = Game1.Score;
                run.Hold("s");
                // With nobody signed in, Purchase opens an error screen on each half.
                run.Hold("Return"); // Purchase, with nobody signed in

                run.AssertTops<GenericErrScreen>();
                // The text is matched on its common stem, so "purchase" and "purchasing" both
                // pass.
                Assert.Contains("purchas", (string)Field(typeof(GenericErrScreen), "m_message", run.Top(true)));
                Assert.Contains("purchas", (string)Field(typeof(GenericErrScreen), "m_message", run.Top(false)));
                run.Hold("Return");
                run.AssertTops<PauseScreen>();
                // Closing the error returns to the pause menu with the score unchanged.
                Assert.Equal(score, Game1.Score);

                // w moves the selection up from Purchase to Unpause.
                run.Hold("w");
                run.Hold("Return"); // Unpause
                run.AssertTops<Superguy>();
                Assert.True(Game1.Score >= score, "score lost: " + Game1.Score + " < " + score);
            }
        }
    }
}
