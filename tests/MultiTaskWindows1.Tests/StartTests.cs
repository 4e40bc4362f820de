/*
 * Checks the launch sequence: the splash screen first, the press-start screen after 320 frames,
 * then Escape opens the tile grid.
 */
using Screens;
using Xunit;

namespace MultiTaskWindows1.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashThenPressStartThenGrid()
        {
            using (GameRunner run = new GameRunner())
            {
                run.AssertTops<SplashScreen>();
                run.Step(320);
                run.AssertTops<PressStartScreen>();
                run.Hold("Escape");
                run.AssertTops<GameScreen>();
            }
        }
    }
}
