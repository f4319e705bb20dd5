using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>The start: SplashActivity hands over to MainActivity, which stays behind the licence gate.</summary>
    [Collection("App")]
    public class StartTests
    {
        private readonly AppFixture _app;

        public StartTests(AppFixture app) => _app = app;

        [Fact]
        public void SplashStartsMainActivity()
        {
            Assert.NotNull(_app.Main);
            Assert.DoesNotContain(_app.Activities, a => a is SplashActivity);
        }
    }
}
