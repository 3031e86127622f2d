/*
 * Tests the packaging, metadata and record libraries by writing files into a temporary folder and
 * reading them back. WriteZip builds zip archives, which are then read both as a stream and by
 * random access. Tar packages, RDF/XML and XMP metadata, record files and the OpenDocument
 * property driver are each round-tripped through disk or serialization, and some tests check that
 * malformed input throws or is reported invalid. xUnit makes a new instance for each test, so each
 * test gets its own folder from the field initializer and constructor, and Dispose deletes that
 * folder with all its contents.
 */
using System;
using System.IO;
using System.Text;
using LansaRel.Packaging;
using LansaRel.Packaging.Tar;
using LansaRel.Packaging.Zip;
using LansaRel.Rdf;
using LansaRel.Record;
using Xunit;

namespace LansaRel.Tests
{
    public class PackagingTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "packaging-" + Guid.NewGuid().ToString("N"));

        public PackagingTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// This is meta.xml for an OpenDocument text with a title, an ISO 8601 editing duration of
        /// 1 h 2 min 3 s and a word count of 42. OdfDriverReadsAndCommits expects these back as
        /// "Old title", "01:02:03" and "42".
        /// </summary>
        const string Meta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-meta xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:meta=\"urn:oasis:names:tc:opendocument:xmlns:meta:1.0\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" office:version=\"1.2\"><office:meta><meta:generator>Test</meta:generator><dc:title>Old title</dc:title><meta:editing-duration>PT1H2M3S</meta:editing-duration><meta:document-statistic meta:word-count=\"42\"/></office:meta></office:document-meta>";

        /// <summary>
        /// Entries come as name/content pairs: ("one.txt", "first", "dir/two.txt", "second") gives
        /// two entries, each with its content written as UTF-8. An odd count makes entries[i + 1]
        /// throw IndexOutOfRangeException.
        /// </summary>
        string WriteZip(string name, params string[] entries)
        {
            string path = Path.Combine(dir, name);
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    zip.PutNextEntry(new ZipEntry(entries[i]));
                    byte[] data = Encoding.UTF8.GetBytes(entries[i + 1]);
                    zip.Write(data, 0, data.Length);
                }
                zip.Finish();
            }
            return path;
        }

        [Fact]
        public void ZipWrittenReadsBack()
        {
            string path = WriteZip("a.zip", "one.txt", "first", "dir/two.txt", "second");
            using (ZipInputStream zip = new ZipInputStream(File.OpenRead(path)))
            {
                // For sequential reading, the first entry's data is read through the zip stream
                // itself. The second entry's data is never read, yet GetNextEntry still moves past
                // it and then returns null at the end.
                ZipEntry e = zip.GetNextEntry();
                Assert.Equal("one.txt", e.Name);
                Assert.Equal("first", new StreamReader(zip).ReadToEnd());
                e = zip.GetNextEntry();
                Assert.Equal("dir/two.txt", e.Name);
                Assert.Null(zip.GetNextEntry());
            }
            // For random access by name, FindEntry returns the index that GetInputStream takes, or
            // -1 when no entry matches, as the check for "none" shows.
            ZipFile file = new ZipFile(path);
            int idx = file.FindEntry("dir/two.txt", false);
            Assert.Equal("second", new StreamReader(file.GetInputStream(idx)).ReadToEnd());
            Assert.Equal(-1, file.FindEntry("none", false));
            file.Close();
        }

        [Fact]
        public void TarPackageRoundTrip()
        {
            string doc = Path.Combine(dir, "doc.txt");
            File.WriteAllText(doc, "document body");
            string path = Path.Combine(dir, "p.tar");

            TarPackage package = new TarPackage(path);
            package.Create();
            package.AddEntry("<LansaRelVersion>", new Version(1, 2, 3));
            package.AddEntry("<Metadata>", "<rdf:RDF/>");
            using (FileStream fs = File.OpenRead(doc))
                package.AddEntry("doc.txt", fs);
            package.AddFile(new string('n', 150) + ".txt", doc);
            package.Close();

            package.Open();
            // Four entries were added. After Count is read the package is opened again, and the
            // walk below starts from the first entry.
            Assert.Equal(4, package.Count);
            package.Open();
            TarEntry te = package.GetNextEntry();
            Assert.Equal("<LansaRelVersion>", te.Name);
            Assert.Equal("1.2.3", Encoding.Unicode.GetString(package.EntryToByte(te)));
            te = package.GetNextEntry();
            Assert.Equal("<rdf:RDF/>", Encoding.Unicode.GetString(package.EntryToByte(te)));
            te = package.GetNextEntry();
            Assert.Equal("doc.txt", te.Name);
            MemoryStream ms = new MemoryStream();
            package.EntryToStream(ms, te);
            Assert.Equal("document body", Encoding.UTF8.GetString(ms.ToArray()));
            Assert.Equal(new string('n', 150) + ".txt", package.GetNextEntry().Name);
            Assert.Null(package.GetNextEntry());
            package.Close();
        }

        [Fact]
        public void TarPackageMissingFileFails()
        {
            // Open, unlike Create, needs an existing file, so a missing one throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new TarPackage(Path.Combine(dir, "none.tar")).Open());
        }

        [Fact]
        public void RdfXmlRoundTrip()
        {
            RDF rdf = new RDF();
            rdf.SetStatement(1, "http://www.lansarel.com/schemas/EDMS#Status", "Open");
            // The ampersand and the CRLF in this value check that the Xml text keeps them when it
            // is parsed back.
            rdf.SetStatement(1, "http://purl.org/dc/elements/1.1/#title", "A & B\r\nnext");
            rdf.SetStatement(2, "http://www.lansarel.com/schemas/File#Name", "b.txt");

            // Parsing rdf.Xml into a new RDF should give back the two subjects, 1 and 2, with
            // their statements.
            RDF back = new RDF(rdf.Xml);
            Assert.Equal(2, back.Subjects.Count);
            Assert.Equal("Open", back.GetObject(1, "http://www.lansarel.com/schemas/EDMS#Status"));
            Assert.Equal("A & B\r\nnext", back.GetObject(1, "http://purl.org/dc/elements/1.1/#title"));
            Assert.Equal("b.txt", back.GetObject(2, "http://www.lansarel.com/schemas/File#Name"));
        }

        [Fact]
        public void XmpListsJoin()
        {
            RDF rdf = new RDF();
            // The rdf:Seq of Ann and Bob is read back as "Ann, Bob", and the rdf:Alt gives its
            // x-default item "T". A plain element gives its text, and the pdf:Producer attribute
            // on the Description is read as a statement too. All of these belong to subject 0, the
            // single Description.
            rdf.Xmp = "<?xpacket begin=\"\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?><x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">"
                + "<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:pdf=\"http://ns.adobe.com/pdf/1.3/\" pdf:Producer=\"P\">"
                + "<dc:creator><rdf:Seq><rdf:li>Ann</rdf:li><rdf:li>Bob</rdf:li></rdf:Seq></dc:creator><dc:format>text/plain</dc:format>"
                + "<dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\">T</rdf:li></rdf:Alt></dc:title>"
                + "</rdf:Description></rdf:RDF></x:xmpmeta>";
            Assert.Equal("Ann, Bob", rdf.GetObject(0, "http://purl.org/dc/elements/1.1/#creator"));
            Assert.Equal("text/plain", rdf.GetObject(0, "http://purl.org/dc/elements/1.1/#format"));
            Assert.Equal("T", rdf.GetObject(0, "http://purl.org/dc/elements/1.1/#title"));
            Assert.Equal("P", rdf.GetObject(0, "http://www.lansarel.example/schemas/PDF#Producer"));
        }

        [Fact]
        public void RdfXmlBadIdFails()
        {
            RDF rdf = new RDF();
            // A Description identified by rdf:ID "x", while the other tests use integer subjects,
            // makes the Xml setter throw RDFException.
            string xml = "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"><rdf:Description rdf:ID=\"x\"/></rdf:RDF>";
            Assert.Throws<RDFException>(() => rdf.Xml = xml);
        }

        [Fact]
        public void RecordSavesAndLoads()
        {
            string src = Path.Combine(dir, "a.txt");
            File.WriteAllText(src, "file content");
            string path = Path.Combine(dir, "r.fsrc");

            LansaRelRecord record = new LansaRelRecord();
            // The file is added under the "docs" folder, so it is read back below as "docs/a.txt".
            record.Files.Add(src, "docs", true, "a comment");
            record.Metadata["LansaRelRecord", "Title"].Value = "Record title";
            // UserDefined/Project is added as a new text statement, whereas LansaRelRecord/Title
            // is indexed directly and only has its value set.
            record.Metadata.Add("UserDefined", "Project", "P1", LansaRel.Record.Statement.eType.Text);
            record.Save(path);
            record.Close();

            LansaRelRecord loaded = new LansaRelRecord();
            loaded.Load(path);
            Assert.Equal("Record title", loaded.Metadata["LansaRelRecord", "Title"].Value);
            Assert.Equal("P1", loaded.Metadata["UserDefined", "Project"].Value);
            LansaRelRecord.FileDetailes file = loaded.GetContentFile("docs/a.txt");
            Assert.Equal("file content", new StreamReader(file.stream).ReadToEnd());
            Assert.True(loaded.History.Count > 0);
            // Saved as a new file, the loaded record takes its contents along.
            string copy = Path.Combine(dir, "copy.fsrc");
            loaded.Save(copy);
            loaded.Close();
            LansaRelRecord again = new LansaRelRecord();
            again.Load(copy);
            Assert.Equal("file content", new StreamReader(again.GetContentFile("docs/a.txt").stream).ReadToEnd());
            again.Close();
        }

        [Fact]
        public void RecordKeepsItsCreationDateWhenSavedAgain()
        {
            string path = Path.Combine(dir, "dated.fsrc");
            LansaRelRecord record = new LansaRelRecord();
            record.Save(path);
            record.Close();
            // This time is taken after the first save. The 100 ms sleep puts the second save's
            // modification time after it, while the creation time must stay at or before it.
            DateTime created = DateTime.Now;
            System.Threading.Thread.Sleep(100);

            LansaRelRecord loaded = new LansaRelRecord();
            loaded.Load(path);
            loaded.Metadata["LansaRelRecord", "Title"].Value = "Changed";
            loaded.Save(path);
            loaded.Close();

            LansaRelRecord again = new LansaRelRecord();
            again.Load(path);
            Assert.True(again.Created <= created && again.Modified > created);
            again.Close();
        }

        [Fact]
        public void RecordLoadOfNonZipFails()
        {
            string path = Path.Combine(dir, "bad.fsrc");
            File.WriteAllText(path, "not a record");
            // A file of plain text, not a zip archive, makes Load throw LansaRelRecordException.
            Assert.Throws<LansaRelRecordException>(() => new LansaRelRecord().Load(path));
        }

        [Fact]
        public void OdfDriverReadsAndCommits()
        {
            // This is a minimal ODF text package: a mimetype entry, meta.xml from Meta and a
            // content.xml.
            string path = WriteZip("a.odt", "mimetype", "application/vnd.oasis.opendocument.text", "meta.xml", Meta, "content.xml", "<x/>");
            OpenDocumentDriver.Driver d = new OpenDocumentDriver.Driver(path);
            Assert.True(d.isValid);
            // The same property is asked for as "Title" here and as "title" after the commit, and
            // the duration PT1H2M3S reads back as "01:02:03".
            Assert.Equal("Old title", d.GetProperty("Title"));
            Assert.Equal("42", d.GetProperty("word_count"));
            Assert.Equal("01:02:03", d.GetProperty("editing_duration"));

            Assert.True(d.SetProperty("title", "New title"));
            // SetProperty returns false for generator, which the driver does not set. Commit
            // writes the changed title into the file, and a fresh driver reads it back.
            Assert.False(d.SetProperty("generator", "x"));
            Assert.True(d.Commit());
            Assert.Equal("New title", new OpenDocumentDriver.Driver(path).GetProperty("title"));
        }

        [Fact]
        public void OdfDriverWithoutMetaIsInvalid()
        {
            // With no meta.xml and no mimetype entry, the driver reports isValid as false.
            string path = WriteZip("b.odt", "content.xml", "<x/>");
            Assert.False(new OpenDocumentDriver.Driver(path).isValid);
        }
    }
}
