/*
 * Checks how the app starts (the guide on a first launch, then the login page directly afterwards)
 * and how Back behaves on the main page.
 */
using Xunit;

namespace DaiLi.Tests
{
    // The Android head: the launcher starts MainActivity, the guide on a first launch, Back on the main page.
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsTheGuideThenTheLoginPageAndLaterTheLoginPageAtOnce()
        {
            using var run = new AppRun();
            Assert.Contains("guide_0", run.Screen);
            run.PassGuide();
            Assert.Contains("FirstPage", run.Screen);
            // Once the guide has been passed, a relaunch skips it.
            run.Launch();
            Assert.Contains("FirstPage", run.Screen);
        }

        [Fact]
        public void BackGoesBackThenOnTheMainPageAsksOnceAndASecondBackWithinASecondEndsTheApp()
        {
            using var run = new AppRun().PassGuide().Login();
            Assert.Contains("SetPage", run.Tap("set"));
            Assert.DoesNotContain("toast:", run.Do("back"));
            Assert.Contains("MainPage", run.Screen);
            Assert.Contains("toast: 再按一次退出程序", run.Do("back"));
            // Waiting 1.2 seconds lets the one-second window lapse, so the next back asks again.
            run.Do("wait 1.2");
            Assert.Contains("toast: 再按一次退出程序", run.Do("back"));
            // A back within a second of the prompt closes the app.
            Assert.Contains("(app closed)", run.Do("back"));
        }
    }
}
