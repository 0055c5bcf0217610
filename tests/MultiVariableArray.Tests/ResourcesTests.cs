using Xunit;

namespace MultiVariableArray.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void PlaceholderUntilFilesJoin() => Assert.True(true);
    }
}
