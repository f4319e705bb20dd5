using Xunit;

namespace Jalbetor.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void BuildLoads() => Assert.NotNull(typeof(CoreLibrary.MeasureUnit).Assembly);
    }
}
