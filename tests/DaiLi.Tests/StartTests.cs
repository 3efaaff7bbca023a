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
            run.Launch();
            Assert.Contains("FirstPage", run.Screen);
        }
    }
}
