/*
 * Exercises FileUtilities on real files in a temporary folder per test instance. It covers zip
 * header detection, full zip validation with entry counting, opening a file that another stream
 * holds, and building dialog filter strings. xUnit creates a new instance for each test, so the
 * constructor makes a fresh folder and Dispose deletes it recursively with everything written
 * inside. WriteZip builds a small two-entry archive that the zip tests share; one test then
 * damages it in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Quaneren.Core.IO;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class FileUtilitiesTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix keeps the folders of repeated or parallel runs apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "QuanerenFileUtilitiesTests-" + Guid.NewGuid());

        public FileUtilitiesTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A library-like zip: one text entry, compressed.
        /// </summary>
        private string WriteZip(string name)
        {
            string path = Path.Combine(_folder, name);
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Two hundred lines of similar XML compress well, so the entry holds real deflated
                // data for the damage test to corrupt.
                ZipArchiveEntry entry = archive.CreateEntry("Library.xml", CompressionLevel.Optimal);
                using (var writer = new StreamWriter(entry.Open()))
                {
                    for (int i = 0; i < 200; i++)
                    {
                        writer.WriteLine("<Material Id=\"{0}\" Name=\"Denim {0}\" />", i);
                    }
                }
                // A second, empty entry brings the entry count to 2.
                archive.CreateEntry("Textures/empty.png");
            }
            return path;
        }

        [Fact]
        public void ValidLibraryZipPassesAndCountsItsEntries()
        {
            string path = WriteZip("Material.library");

            Assert.True(FileUtilities.HasZipHeader(path));
            Assert.True(FileUtilities.TryValidateStandardZip(path, out int entryCount));
            Assert.Equal(2, entryCount);
        }

        [Fact]
        public void ZipWithDamagedEntryDataFailsValidationButKeepsItsHeader()
        {
            string path = WriteZip("Damaged.library");
            byte[] bytes = File.ReadAllBytes(path);
            // The compressed data of the first entry starts after its 30-byte local header and name.
            int dataStart = 30 + "Library.xml".Length;
            // Flipping bits in 35 bytes that start 5 bytes into the entry data leaves the
            // signature at the start of the file intact. HasZipHeader still passes, while reading
            // the damaged entry does not.
            for (int i = dataStart + 5; i < dataStart + 40; i++)
            {
                bytes[i] ^= 0x5A;
            }
            File.WriteAllBytes(path, bytes);

            Assert.True(FileUtilities.HasZipHeader(path));
            // Validation must read the entry data, not just the directory, and must report 0
            // entries on failure rather than a partial count.
            Assert.False(FileUtilities.TryValidateStandardZip(path, out int entryCount));
            Assert.Equal(0, entryCount);
        }

        [Fact]
        public void FilesThatAreNotZipsFailBothChecks()
        {
            // Three cases follow: text that merely begins with the same letters, a two-byte file
            // too short for a full header, and a path that does not exist. Both checks must return
            // false for each, without throwing.
            string text = Path.Combine(_folder, "notes.library");
            File.WriteAllText(text, "PK is not enough");
            string tooShort = Path.Combine(_folder, "short.library");
            File.WriteAllBytes(tooShort, new byte[] { 0x50, 0x4B });
            string missing = Path.Combine(_folder, "missing.library");

            foreach (string path in new[] { text, tooShort, missing })
            {
                Assert.False(FileUtilities.HasZipHeader(path));
                Assert.False(FileUtilities.TryValidateStandardZip(path, out _));
            }
        }

        [Fact]
        public void EmptyZipHasAHeaderAndNoEntries()
        {
            // Disposing a freshly created archive writes a valid zip with no entries. It must
            // still count as having a header and validate with a count of 0.
            string path = Path.Combine(_folder, "empty.zip");
            using (ZipFile.Open(path, ZipArchiveMode.Create))
            {
            }

            Assert.True(FileUtilities.HasZipHeader(path));
            Assert.True(FileUtilities.TryValidateStandardZip(path, out int entryCount));
            Assert.Equal(0, entryCount);
        }

        [Fact]
        public void OpeningAFileHeldOpenReturnsTheFailureOrThrowsIt()
        {
            string path = Path.Combine(_folder, "locked.xml");
            File.WriteAllText(path, "<Log />", Encoding.UTF8);

            // FileShare.None on this stream makes every other open of the file fail until the
            // using block ends.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // With true as the last argument, the failure comes back in the result, with a
                // null Stream and the IOException attached. The next call passes false and expects
                // the exception to be thrown instead.
                using (FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(path, FileMode.Open, FileAccess.Read, FileShare.None, 2, 10, true))
                {
                    Assert.False(result.Success);
                    Assert.Null(result.Stream);
                    Assert.IsAssignableFrom<IOException>(result.Exception);
                }

                Assert.ThrowsAny<IOException>(() => FileUtilities.CallabexOpenStream(path, FileMode.Open, FileAccess.Read, FileShare.None, 2, 10, false));
            }

            // Once the locking stream is disposed, the extension overload with its default
            // arguments opens the file.
            using (FileUtilities.OpenStreamResult result = path.CallabexOpenStream())
            {
                Assert.True(result.Success);
                // Encoding.UTF8 makes WriteAllText write a byte order mark. Trim drops a leading
                // U+FEFF in case the reader returns it as a character.
                Assert.Equal("<Log />", new StreamReader(result.Stream).ReadToEnd().Trim('\uFEFF'));
            }
        }

        [Fact]
        public void FiltersPlaceAllSupportedFirstAndAllFilesWhereAsked()
        {
            var extensions = new Dictionary<string, string[]>
            {
                { "Material Library", new[] { ".library" } },
                { "PatternSmith 7 Library", new[] { ".dat", ".bak" } }
            };

            // Last with the all-supported flag gives four description/pattern pairs: all supported
            // first, then the two libraries, then all files. The all-supported pattern joins every
            // extension in dictionary order, and each library's description lists its own
            // patterns.
            string last = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last, true, extensions);
            string[] parts = last.Split('|');
            Assert.Equal(8, parts.Length);
            Assert.Equal("*.library;*.dat;*.bak", parts[1]);
            Assert.Equal("Material Library (*.library)", parts[2]);
            Assert.Equal("*.dat;*.bak", parts[5]);
            Assert.Equal("*.*", parts[7]);

            // None without the all-supported flag leaves only the two library pairs, in dictionary
            // insertion order.
            string none = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.None, false, extensions);
            Assert.Equal("Material Library (*.library)|*.library|PatternSmith 7 Library (*.dat;*.bak)|*.dat;*.bak", none);

            // Second puts the all-files pair right after the first library pair, so its pattern is
            // the fourth field.
            string second = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Second, false, extensions);
            Assert.Equal("*.*", second.Split('|')[3]);
        }
    }
}
