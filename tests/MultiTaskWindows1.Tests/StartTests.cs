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
                Assert.IsType<SplashScreen>(run.Top(true));
                Assert.IsType<SplashScreen>(run.Top(false));
                run.Step(320);
                Assert.IsType<PressStartScreen>(run.Top(true));
                Assert.IsType<PressStartScreen>(run.Top(false));
                run.Hold("Escape");
                Assert.IsType<GameScreen>(run.Top(true));
                Assert.IsType<GameScreen>(run.Top(false));
            }
        }
    }
}
