using Xunit;

namespace RalriNia.Tests
{
    public class GarbageTreeTests
    {
        [Fact]
        public void Placeholder() { }
    }
}
