using System.IO;
using Xunit;

namespace LansaRel.Tests
{
    public class PdfDriverTests
    {
        [Fact]
        public void MissingFileIsNotValid()
        {
            var d = new PDFDriver.Driver(Path.Combine(Path.GetTempPath(), "nothing-here.pdf"));
            Assert.False(d.isValid);
        }
    }
}
