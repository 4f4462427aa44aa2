using PrinoVex.IExporter;
using Xunit;

namespace PrinoVex.Recovery.Tests
{
    public class ExportFactoryTests
    {
        [Fact]
        public void GetLogger_WithEmptyPath_ReturnsNull()
        {
            Assert.Null(ExportFactory.GetLogger(""));
        }
    }
}
