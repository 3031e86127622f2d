using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Xunit;

namespace LansaRel.Tests
{
    public class DriverTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own folder, which Dispose
        /// deletes.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "drivers-" + Guid.NewGuid().ToString("N"));

        public DriverTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            // ASCII, so the drivers read exactly the bytes written.
            File.WriteAllText(path, text, Encoding.ASCII);
            return path;
        }

        [Fact]
        public void EMailReadsHeaders()
        {
            // The To header is folded onto a second line starting with a space.
            string path = Write("m.eml", "From: \"Ann\" <ann@example.com>\r\nTo: bob@example.com,\r\n \"Sales: Team\" <team@example.com>\r\nSubject: RE: Report\r\nMessage-ID: <1@x>\r\n\r\nbody\r\n");
            var d = new EMailDriver.Driver(path);
            Assert.Equal("Ann [ann@example.com]", d.GetProperty("From"));
            // A folded line is part of the header above it, also where it holds a colon.
            Assert.EndsWith("Sales: Team [team@example.com]", d.GetProperty("To"));
            Assert.Equal("RE: Report", d.GetProperty("Subject"));
            Assert.Equal("<1@x>", d.GetProperty("Message_ID"));
            // Thread is the subject without its "RE: " prefix.
            Assert.Equal("Report", d.GetProperty("Thread"));
        }

        [Fact]
        public void XmpReadsPacket()
        {
            string packet = "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF/></x:xmpmeta>";
            // The packet is found inside surrounding bytes, not only at the start of the file.
            var d = new XMPDriver.Driver(Write("a.jpg", "JUNK" + packet + "MORE"));
            Assert.True(d.isValid);
            Assert.Equal(packet, d.GetProperty("metadata"));
        }

        [Fact]
        public void XmpWithoutPacketIsNotValid()
        {
            var d = new XMPDriver.Driver(Write("b.jpg", "no packet here"));
            Assert.False(d.isValid);
            Assert.Null(d.GetProperty("metadata"));
        }

        [Fact]
        public void OSReadsFileInfo()
        {
            string path = Write("Note.TXT", "12345");
            var d = new OSDriver.Driver(path);
            Assert.True(d.isValid);
            Assert.Equal("Note.TXT", d.GetProperty("Name"));
            // Extension is lower case while Name keeps its case.
            Assert.Equal(".txt", d.GetProperty("Extension"));
            Assert.Equal("5", d.GetProperty("Size"));
            // LastWriteTime is returned as the decimal FILETIME of the last write.
            Assert.Equal(File.GetLastWriteTime(path).ToFileTime().ToString(), d.GetProperty("LastWriteTime"));
            Assert.False(d.Commit());
        }

        [Fact]
        public void OSMissingFileThrows()
        {
            // Assert.Throws requires the exact type Exception, not a subclass.
            Assert.Throws<Exception>(() => new OSDriver.Driver(Path.Combine(dir, "none.txt")));
        }

        [Fact]
        public void ImageReadsSize()
        {
            string path = Path.Combine(dir, "p.png");
            using (var bmp = new Bitmap(7, 5, PixelFormat.Format32bppArgb)) bmp.Save(path, ImageFormat.Png);
            var d = new ImageDriver.Driver(path);
            Assert.Equal("Portable Network Graphics (PNG)", d.GetProperty("FileType"));
            Assert.Equal("7", d.GetProperty("Width"));
            Assert.Equal("5", d.GetProperty("Height"));
        }

        /// <summary>
        /// Builds a minimal PDF: catalog, empty page tree and the given Info dictionary as objects
        /// 1 to 3.
        /// </summary>
        static string Pdf(string info)
        {
            string[] objs = { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[]/Count 0>>", info };
            var sb = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objs.Length];
            for (int i = 0; i < objs.Length; i++)
            {
                // Offsets go into the xref table; the text is ASCII, so string length equals byte
                // offset.
                offsets[i] = sb.Length;
                sb.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = sb.Length;
            // Four entries: free object 0 and objects 1 to 3; each entry must be 20 bytes, hence
            // the \r\n.
            sb.Append("xref\n0 4\n0000000000 65535 f\r\n");
            foreach (int o in offsets) sb.Append(o.ToString("D10")).Append(" 00000 n\r\n");
            // startxref gives the offset of the xref keyword.
            sb.Append("trailer\n<</Size 4/Root 1 0 R/Info 3 0 R>>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return sb.ToString();
        }

        [Fact]
        public void PdfReadsInfoAndCommits()
        {
            string path = Write("d.pdf", Pdf("<</Title(Plan)/Author(Ann)/Subject(S)/Keywords(K)/Creator(C)/Producer(P)>>"));
            var d = new PDFDriver.Driver(path);
            Assert.True(d.isValid);
            Assert.Equal("Plan", d.GetProperty("Title"));
            Assert.Equal("Ann", d.GetProperty("Author"));

            // The parentheses in the new title must survive escaping inside the PDF string.
            Assert.True(d.SetProperty("Title", "New (plan)"));
            Assert.True(d.Commit());

            // A new driver reads the file back, so the change was written and the other Info
            // entries kept.
            var again = new PDFDriver.Driver(path);
            Assert.Equal("New (plan)", again.GetProperty("Title"));
            Assert.Equal("Ann", again.GetProperty("Author"));
        }

        [Fact]
        public void MissingPdfIsNotValid()
        {
            var d = new PDFDriver.Driver(Path.Combine(dir, "nothing-here.pdf"));
            Assert.False(d.isValid);
            Assert.False(d.SetProperty("Title", "x"));
        }
    }
}
