using System;
using System.Collections;
using System.IO;
using System.Linq;
using FileStorage = LansaRel.FileStorage.FileStorage;
using LansaRel.FileStorage.Setting;
using OpenMcdf;
using Xunit;

namespace StorageTests
{
    public class StorageJobs : IDisposable
    {
        const string Token = "decafbad-baad-baad-baad-decafbaaaaad";
        /// <summary>
        /// Unique per test instance; the trailing "/" lets paths be built as dir + name.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N")) + "/";

        public StorageJobs() { Directory.CreateDirectory(dir); }
        public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

        // A compound file whose SummaryInformation holds code page 1252 and Title "Hello".
        string MakeCompoundFile(string name)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((ushort)0xFFFE); w.Write((ushort)0); w.Write(0x00020006); w.Write(new byte[16]); w.Write(1);
            w.Write(new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9").ToByteArray()); w.Write(48);
            w.Write(48); w.Write(2); w.Write(1); w.Write(24); w.Write(2); w.Write(32);
            w.Write(2); w.Write(1252);
            w.Write(30); w.Write(6); w.Write(System.Text.Encoding.ASCII.GetBytes("Hello\0\0\0"));
            string path = dir + name;
            using (var root = RootStorage.Create(path, OpenMcdf.Version.V3, StorageModeFlags.None))
            using (var s = root.CreateStream("\u0005SummaryInformation"))
                s.Write(ms.ToArray(), 0, (int)ms.Length);
            return path;
        }

        [Fact]
        public void FileStorageWritesReadsAndListsAFile()
        {
            // The source lives outside dir so the listing holds only the stored copy, and deleting
            // it proves FileOpen reads that copy.
            string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(source, "content");
            var fs = new FileStorage { ConnectionString = Token, FileStoragePath = dir };
            Assert.True(fs.FileWrite("1_000.001_note_txt", source));
            File.Delete(source);
            Assert.True(fs.FileExist("1_000.001_note_txt"));
            Assert.Contains("1_000.001_note_txt", fs.GetFileList().Cast<string>());
            using (var reader = new StreamReader(fs.FileOpen("1_000.001_note_txt")))
                Assert.Equal("content", reader.ReadToEnd());
            fs.FileRename("1_000.001_note_txt", "1_000.002_note_txt");
            Assert.False(fs.FileExist("1_000.001_note_txt"));
            // Read under the new name, so the rename must carry the content with it.
            Assert.Equal("BA8G/XdAkkeNRQd09bowxdp4rMg=", fs.GetDigest("1_000.002_note_txt"));
        }

        [Fact]
        public void FileStorageRefusesAWrongToken()
        {
            var fs = new FileStorage { ConnectionString = "other", FileStoragePath = dir };
            // A wrong token is only refused when the storage is used, not when it is built.
            Assert.Throws<MissingMethodException>(() => fs.GetFileList());
        }

        [Fact]
        public void FileDriverLoadsOfficeDriverFromDriversFolder()
        {
            string drivers = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(drivers, "build", "Drivers"))) drivers = Path.GetDirectoryName(drivers.TrimEnd('/'));
            string driver = Path.Combine(drivers, "build", "Drivers", "OfficeDriver.dll");
            MakeCompoundFile("2_000.001_report_doc");
            var fs = new FileStorage { ConnectionString = Token, FileStoragePath = dir };
            Assert.True(fs.isValid("2_000.001_report_doc", driver));
            Assert.Equal("Hello", fs.GetPropertyValue("2_000.001_report_doc", driver, "Title"));
        }

        [Fact]
        public void OfficeDriverReadsAndWritesTitle()
        {
            string path = MakeCompoundFile("a.doc");
            var d = new OfficeDriver.Driver(path);
            Assert.True(d.isValid);
            Assert.Equal("Hello", d.GetProperty("Title"));
            // && stops at the first failure, so Commit runs only after both sets succeed; Company
            // is not in the file beforehand.
            Assert.True(d.SetProperty("Title", "New title") && d.SetProperty("Company", "Acme") && d.Commit());
            var again = new OfficeDriver.Driver(path);
            Assert.Equal("New title", again.GetProperty("Title"));
            Assert.Equal("Acme", again.GetProperty("Company"));
        }

        [Fact]
        public void OfficeDriverIsNotValidForAPlainFile()
        {
            File.WriteAllText(dir + "b.doc", "plain text");
            Assert.False(new OfficeDriver.Driver(dir + "b.doc").isValid);
        }

        [Fact]
        public void NtfsDriverReadsCompoundFileAndLeavesPlainFileEmpty()
        {
            Assert.Equal("Hello", new NTFSDriver.Driver(MakeCompoundFile("c.xls")).GetProperty("Title"));
            File.WriteAllText(dir + "d.txt", "plain text");
            var d = new NTFSDriver.Driver(dir + "d.txt");
            // A plain file has no property set, so Title reads as empty rather than throwing.
            Assert.Equal("", d.GetProperty("Title"));
            Assert.True(d.SetProperty("Title", "x"));
            // SetProperty accepts the value, but Commit fails and the next read shows nothing was
            // kept.
            Assert.False(d.Commit());
            Assert.Equal("", new NTFSDriver.Driver(dir + "d.txt").GetProperty("Title"));
        }

        [Fact]
        public void Mp3DriverReadsAndSetsTitle()
        {
            // Ten MPEG-1 Layer III frames, 128 kbit/s, 44.1 kHz, stereo.
            byte[] frame = new byte[417];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90; frame[3] = 0x00;
            using (var f = File.Create(dir + "song.mp3"))
                for (int i = 0; i < 10; i++) f.Write(frame, 0, frame.Length);
            var d = new MP3Driver.Driver(dir + "song.mp3");
            Assert.True(d.isValid);
            Assert.Equal("128", d.GetProperty("Bitrate"));
            Assert.Equal("44100", d.GetProperty("Frequency"));
            Assert.True(d.SetProperty("Title", "Song") && d.SetProperty("Artist", "Band") && d.Commit());
            var again = new MP3Driver.Driver(dir + "song.mp3");
            Assert.Equal("Song", again.GetProperty("Title"));
            Assert.Equal("Band", again.GetProperty("Artist"));
            // An unknown tag is refused even on a driver that has already committed.
            Assert.False(d.SetProperty("NoSuchTag", "x"));
        }

        [Fact]
        public void StorageSettingAddsAndRemovesCatalog()
        {
            // A fresh catalog name per run keeps a catalog left by an earlier run from failing the
            // existence checks.
            string catalog = "Test" + Guid.NewGuid().ToString("N");
            string storage = dir + "Storage", catalogPath = dir + "Catalog";
            var setting = new StorageSetting(Token);
            setting.InitialSrorage(storage, catalog, catalogPath, "", "");
            var idx = new IndexingService();
            Assert.True(Directory.Exists(storage) && idx.IsCatalogExist(catalog) && idx.IsDirectoryExist(catalog, storage));
            // Adding the same catalog again must throw, which proves InitialSrorage registered it.
            Assert.Throws<ArgumentException>(() => idx.AddCatalog(catalog, catalogPath));
            // With true the storage folder is removed as well as the catalog.
            setting.UninitialSrorage(storage, catalog, catalogPath, true);
            Assert.False(idx.IsCatalogExist(catalog));
            Assert.False(Directory.Exists(storage));
        }

        [Fact]
        public void StorageSettingRefusesAWrongToken()
        {
            // Unlike FileStorage, StorageSetting refuses a wrong token in its constructor.
            Assert.Throws<MissingMethodException>(() => new StorageSetting("other"));
        }
    }
}
