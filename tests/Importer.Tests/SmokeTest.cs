using Xunit;

namespace Importer.Tests
{
    public class SmokeTest
    {
        [Fact]
        public void RunsUnderMono() { Assert.Equal("Still", OnimushaModule.Still.ToString()); }
    }
}
