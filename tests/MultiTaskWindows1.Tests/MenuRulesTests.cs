/*
 * These tests check the rules of the select grid and the settings. They drive a GameRunner and
 * read private fields with the reflection helpers imported from MenuTests. Static game state that
 * the tests change, such as the trial flag, difficulty and screen scale, is put back afterwards
 * because it outlives each runner.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Renderer;
using Screens;
using Xunit;
using static MultiTaskWindows1.Tests.MenuTests;

namespace MultiTaskWindows1.Tests
{
    /// <summary>
    /// The rules the select grid and the settings rest on.
    /// </summary>
    public class MenuRulesTests
    {
        [Fact]
        public void GridMoves_LeftRightWrapWithinTheRow_UpDownWithinTheColumn()
        {
            using (GameRunner run = ToGrid())
            {
                Screen grid = run.Top(true);
                // (key, slot after it) from slot 0; slots are numbered row by row, 3 to a row.
                (string, int)[] moves = { ("a", 2), ("d", 0), ("w", 6), ("s", 0), ("s", 3), ("a", 5), ("d", 3), ("w", 0) };
                foreach ((string key, int slot) in moves)
                {
                    run.Hold(key);
                    // The index is read from the left grid because w/a/s/d are the left half's
                    // keys.
                    Assert.Equal(slot, Get<int>(grid, "m_iIndex"));
                }
            }
        }

        [Fact]
        public void RandomTile_PicksAPlayableGame_NeverTheOtherHalfs()
        {
            int[] playable = { 6, 3, 5, 1 }; // game ids in grid slots 1-4, unlocked in the trial
            // The private ActivateSelected is called directly with slot 0, so the random tile is
            // tested without key presses.
            MethodInfo activate = typeof(GameScreen).GetMethod("ActivateSelected", BindingFlags.NonPublic | BindingFlags.Instance);
            using (GameRunner run = new GameRunner())
            {
                foreach (bool left in new[] { true, false })
                {
                    // Both halves' selections are static fields, so they are read and written with
                    // a null target.
                    FieldInfo mine = typeof(GameScreen).GetField(left ? "m_iLeftSelected" : "m_iRightSelected", BindingFlags.NonPublic | BindingFlags.Static);
                    FieldInfo other = typeof(GameScreen).GetField(left ? "m_iRightSelected" : "m_iLeftSelected", BindingFlags.NonPublic | BindingFlags.Static);
                    GameScreen grid = (GameScreen)Stack(left)[0];
                    foreach (int taken in playable)
                    {
                        HashSet<int> got = new HashSet<int>();
                        // Thirty tries make it very likely that each of the three allowed games
                        // turns up in the set.
                        for (int n = 0; n < 30; n++)
                        {
                            GameControls.SetControl(left, 0);
                            // This marks one playable game as taken by the other half before each
                            // try.
                            other.SetValue(null, taken);
                            activate.Invoke(grid, new object[] { 0 }); // the random tile
                            Assert.IsType<ControlScreen>(Game1.PeekScreen());
                            got.Add((int)mine.GetValue(null));
                            // Two pops after each try bring the stack back, so every try starts
                            // alike.
                            Game1.PopScreen("");
                            Game1.PopScreen("");
                        }
                        // For example, if the other half took 3, the picks must be exactly {1, 5,
                        // 6}.
                        Assert.Equal(playable.Where(g => g != taken).OrderBy(g => g), got.OrderBy(g => g));
                    }
                }
            }
        }

        [Fact]
        public void TrialLock_LocksSlots5To8_OnlyWhileATrial()
        {
            using (GameRunner run = new GameRunner())
            {
                List<RenderSprite> locks = Get<List<RenderSprite>>(Stack(true)[0], "m_locks");
                // Nine tiles: the random tile and slots 1-4 have no lock, and slots 5-8 do.
                Assert.Equal(new[] { false, false, false, false, false, true, true, true, true }, locks.Select(l => l != null));
            }
            Guide.IsTrialMode = false;
            try
            {
                using (GameRunner run = new GameRunner())
                {
                    Assert.All(Get<List<RenderSprite>>(Stack(false)[0], "m_locks"), Assert.Null);
                }
            }
            finally
            {
                // The trial flag is restored even if the assertion fails, because the other tests
                // expect a trial.
                Guide.IsTrialMode = true;
            }
        }

        [Theory]
        [InlineData(11, 0)]
        [InlineData(-1, 10)]
        [InlineData(10, 10)]
        [InlineData(0, 0)]
        public void DifficultyMode_WrapsAroundPastEitherEnd(int set, int expected)
        {
            Game1.DifficultyMode = set;
            Assert.Equal(expected, Game1.DifficultyMode);
            // DifficultyMode is static, so it is reset to 5 for the other tests.
            Game1.DifficultyMode = 5;
        }

        [Fact]
        public void Halves_FitTheWindowAt1024x768_AndScreenScaleShrinksThemTowardTheMiddle()
        {
            using (GameRunner run = new GameRunner())
            {
                Assert.Equal(1024, run.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(768, run.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                // 480x640 fitted to 512 wide: 682 high, letterboxed 42 from the top; the left
                // half is one pixel wider so no seam shows.
                Assert.Equal(new Rectangle(0, 42, 513, 682), Game1.GetSubScreenDestRect(0));
                Assert.Equal(new Rectangle(512, 42, 512, 682), Game1.GetSubScreenDestRect(1));

                Game1.ScreenScale = 0.8f;
                // At 0.8, 512 shrinks to about 410 and 682 to 545, and both halves stay against x
                // 512: 102 + 410 = 512.
                Assert.Equal(new Rectangle(102, 110, 410, 545), Game1.GetSubScreenDestRect(0));
                Assert.Equal(new Rectangle(512, 110, 409, 545), Game1.GetSubScreenDestRect(1));
                // The scale is static, so it is reset before the runner goes.
                Game1.ScreenScale = 1.0f;
            }
        }
    }
}
