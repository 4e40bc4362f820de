using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Renderer;
using Screens;
using Xunit;

namespace MultiTaskWindows1.Tests
{
    /// <summary>
    /// Press Start, the select grid, the trial upsell, Lives/Timer, the settings menu
    /// and the instruction screen, driven with keys as a player drives them.
    /// </summary>
    public class MenuTests
    {
        private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        internal static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, ANY).GetValue(o);
        }

        internal static T GetStatic<T>(Type t, string field)
        {
            return (T)t.GetField(field, ANY).GetValue(null);
        }

        /// <summary>The left (true) or right half's screen stack, bottom first.</summary>
        internal static List<Screen> Stack(bool left)
        {
            return GetStatic<List<Screen>>(typeof(Game1), left ? "m_stkScreens1" : "m_stkScreens2");
        }

        /// <summary>The screen just below the top of a half.</summary>
        internal static Screen Under(bool left)
        {
            List<Screen> s = Stack(left);
            return s[s.Count - 2];
        }

        /// <summary>A new game taken past the splash and Press Start to the select grid.</summary>
        internal static GameRunner ToGrid()
        {
            GameRunner run = new GameRunner();
            try
            {
                run.Until(() => run.Top(true) is PressStartScreen, 600);
                run.Hold("Escape");
                run.AssertTops<GameScreen>();
                return run;
            }
            catch
            {
                run.Dispose();
                throw;
            }
        }

        [Fact]
        public void PressStart_EnterLeavesItOnBothHalves_AndThatControllerBecomesActive()
        {
            try
            {
                using (GameRunner run = new GameRunner())
                {
                    run.Until(() => run.Top(true) is PressStartScreen && run.Top(false) is PressStartScreen, 600);
                    ControlManager.ActiveMenuIndex = 3; // as if another pad had been the active one
                    run.Hold("Return");
                    run.AssertTops<GameScreen>();
                    Assert.Equal(0, ControlManager.ActiveMenuIndex); // the keyboard is controller one
                }
            }
            finally
            {
                ControlManager.ActiveMenuIndex = 0;
            }
        }

        [Fact]
        public void Grid_EachHalfMovesAndConfirmsWithItsOwnKeys_ThenBothShowTheirInstructionScreen()
        {
            using (GameRunner run = ToGrid())
            {
                Screen leftGrid = run.Top(true), rightGrid = run.Top(false);
                run.Hold("d");      // left stick: slot 0 -> 1 (Super Flier)
                run.Hold("space");  // X confirms the left half only
                Assert.True(Get<bool>(leftGrid, "m_bConfirmSelect"));
                Assert.NotNull(Get<RenderSprite>(leftGrid, "m_spawnSprite")); // the character slides in
                Assert.False(Get<bool>(rightGrid, "m_bConfirmSelect"));
                run.Hold("Down");   // right stick: slot 0 -> 3 (Spin Shooter)
                run.Hold("Return"); // A confirms the right half
                run.Until(() => run.Top(true) is ControlScreen && run.Top(false) is ControlScreen, 300);
                Assert.IsType<Superguy>(Under(true));
                Assert.IsType<SpinShooter>(Under(false));
            }
        }

        [Fact]
        public void LockedTile_InTrial_OpensUpsell_PurchaseWithNoAccountErrs_CancelReturns()
        {
            using (GameRunner run = ToGrid())
            {
                run.Hold("a"); // slot 0 -> 2
                run.Hold("s"); // slot 2 -> 5, locked in trial
                run.Hold("space");
                run.AssertTops<UpsellScreen>();

                run.Hold("Return"); // Purchase, nobody signed in
                Assert.IsType<GenericErrScreen>(run.Top(true));
                Assert.IsType<UpsellScreen>(run.Top(false)); // Purchase acts on the left half only
                run.Hold("Return"); // dismisses the error
                run.AssertTops<UpsellScreen>();

                run.Hold("s");      // Cancel
                run.Hold("Return");
                run.Step(10);
                run.AssertTops<GameScreen>();

                // The error again; one Enter dismisses it on the left and cancels on the right,
                // so Start opens the menu on the right half alone, before any left menu.
                run.Hold("a"); run.Hold("s"); run.Hold("space");
                run.Hold("Return");
                run.Hold("s");
                run.Hold("Return");
                Assert.IsType<UpsellScreen>(run.Top(true));
                Assert.IsType<GameScreen>(run.Top(false));
                typeof(MenuScreen).GetField("m_sprSide1", ANY).SetValue(null, null); // no menu opened yet
                run.Hold("Escape");
                Assert.IsType<MenuScreen>(run.Top(false));
            }
        }

        [Fact]
        public void Back_OnTheGrid_SwitchesToTimerMode_AndHighlightsItsLabel()
        {
            using (GameRunner run = ToGrid())
            {
                Assert.True(Game1.LivesModeOn);
                run.Hold("Tab");
                Assert.False(Game1.LivesModeOn); // toggled once, by the left half only
                List<RenderSprite> modes = Get<List<RenderSprite>>(run.Top(false), "m_modes");
                Assert.Equal(Color.Lime, modes[1].Color);
                Assert.Equal(Color.Gray, modes[0].Color);
            }
        }

        [Fact]
        public void SettingsMenu_DifficultyScreenSizePracticeAndReturn()
        {
            using (GameRunner run = ToGrid())
            {
                run.Hold("Escape");
                run.AssertTops<MenuScreen>();
                Screen left = run.Top(true), right = run.Top(false);
                Assert.Equal("Purchase", Get<List<string>>(left, "m_text")[0]); // a trial

                run.Hold("s"); run.Hold("s"); // Difficulty
                run.Hold("a");
                Assert.Equal(0, Game1.DifficultyMode);
                run.Hold("d"); run.Hold("d");
                Assert.Equal(10, Game1.DifficultyMode);
                Assert.Equal("Difficulty: Hard", Get<List<string>>(left, "m_text")[2]);
                Assert.Equal("Difficulty: Hard", Get<List<string>>(right, "m_text")[2]);

                run.Hold("s"); // Screen Size
                run.Hold("a", 90);
                Assert.Equal(0.8f, Game1.ScreenScale);
                Assert.True(Game1.GetSubScreenDestRect(1).Width < 420);
                run.Hold("d", 90);
                Assert.Equal(1.0f, Game1.ScreenScale);

                run.Hold("s"); // Practice Mode
                run.Hold("Return");
                Assert.False(Game1.PracticeModeEnabled);
                Assert.Equal("Practice Mode: OFF", Get<List<string>>(right, "m_text")[4]);

                run.Hold("w"); run.Hold("w"); run.Hold("w"); // Return
                run.Hold("Return");
                run.AssertTops<GameScreen>();
            }
        }

        [Fact]
        public void Credits_AKeyFadesThemOut_AndAtTheirEndTheyFadeOutByThemselves()
        {
            using (GameRunner run = ToGrid())
            {
                run.Hold("Escape");
                run.Hold("w"); run.Hold("w"); run.Hold("w"); // up wraps: Exit, Other Games, Credits
                run.Hold("Return");
                run.AssertTops<CreditsScreen>();
                Assert.True(Get<float>(run.Top(true), "m_fOffset") > 0); // scrolling

                run.Hold("BackSpace");
                run.AssertTops<CreditsScreen>(); // fading, not gone at once
                run.Until(() => run.Top(true) is MenuScreen && run.Top(false) is MenuScreen, 120);

                run.Hold("Return");
                run.AssertTops<CreditsScreen>();
                Screen credits = run.Top(true);
                // Skips the ~26 s scroll to half a second before its end (set by Draw).
                foreach (bool left in new[] { true, false })
                {
                    Screen c = run.Top(left);
                    c.GetType().GetField("m_fOffset", ANY).SetValue(c, Get<float>(c, "m_fExitPos") - 30f);
                }
                run.Until(() => Get<bool>(credits, "m_bExit"), 90);
                run.AssertTops<CreditsScreen>();
                run.Until(() => run.Top(true) is MenuScreen && run.Top(false) is MenuScreen, 120);
            }
        }

        [Fact]
        public void OtherGames_StepsThroughFourAdverts_ThenExitGameClosesTheGame()
        {
            using (GameRunner run = ToGrid())
            {
                run.Hold("Escape");
                run.Hold("w"); run.Hold("w"); // Other Games
                run.Hold("Return");
                run.AssertTops<GameAds>();
                Func<int> advert = () => GetStatic<int>(typeof(GameAds), "m_iOtherGame");
                Assert.Equal(0, advert());
                run.Hold("a");
                Assert.Equal(3, advert());
                run.Hold("d");
                Assert.Equal(0, advert());
                run.Hold("d");
                Assert.Equal(1, advert());
                run.Hold("BackSpace");
                run.AssertTops<MenuScreen>();

                run.Hold("s"); // Exit Game
                run.Hold("Return");
                object platform = typeof(Game).GetField("Platform", ANY).GetValue(run.Game);
                Assert.True(Get<int>(platform, "_isExiting") > 0);
            }
        }

        [Fact]
        public void InstructionScreen_SwapSidesThenReady_RunsPracticeThenTheTimedRound()
        {
            using (GameRunner run = ToGrid())
            {
                run.Hold("Tab"); // Timer mode
                run.Hold("d"); run.Hold("space");     // left: Super Flier
                run.Hold("Down"); run.Hold("Return"); // right: Spin Shooter
                run.Until(() => run.Top(true) is ControlScreen && run.Top(false) is ControlScreen, 300);

                run.Hold("Tab"); // Swap Sides
                run.AssertTops<ControlScreen>();
                Screen leftGame = Under(true);
                Assert.IsType<SpinShooter>(leftGame);
                Assert.IsType<Superguy>(Under(false));

                run.Hold("Return"); // Ready
                run.AssertTops<PracticeModeLayer>();
                List<Screen> s = Stack(true);
                Assert.IsType<SpinShooter>(s[s.Count - 2]);
                Assert.NotSame(leftGame, s[s.Count - 2]); // a practice copy
                Assert.IsType<TimedModeLayer>(s[s.Count - 3]);
                Assert.Same(leftGame, s[s.Count - 4]);
                Assert.InRange(Game1.PreTimer, 8000, 10000);
                Assert.Equal(120000, Game1.ModeTimer);

                Game1.PreTimer = 100; // skips the rest of the 10 s practice
                run.Until(() => run.Top(true) is TimedModeLayer && run.Top(false) is TimedModeLayer, 60);
                Assert.Same(leftGame, Under(true));
                run.Step(10);
                Assert.True(Game1.ModeTimer < 120000);
            }
        }
    }
}
