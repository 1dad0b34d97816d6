/*
 * Drives CArchive and PATImporter with byte streams that BinaryWriter builds in memory, in its
 * little-endian layout, and that are read from the start in order. The archive test reads a
 * counted ASCII string and a UTF-16 string, a new class name, a back-reference to that name from
 * the class cache, and a float point list. A tag that points past the cache must throw
 * PatParseException. The importer tests feed minimal PAT files with no patterns and check how
 * solid and striped materials and a version-3 copy outline end up in Nests, CurrentNest and
 * MaterialInstances.
 */
using System.IO;
using System.Linq;
using System.Text;
using Quaneren.Conversion;
using Quaneren.Conversion.Pat;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// The MFC archive reader behind the PAT importer (and the material library's Core 3
    /// converter): counted strings, class tags with their cache, and point lists.
    /// </summary>
    public class PatArchiveTests
    {
        [Fact]
        public void ArchiveReadsStringsClassTagsAndPolys()
        {
            var archive = new CArchive(new MemoryStream(Bytes(w =>
            {
                // A length byte 5 followed by five ASCII bytes is the plain counted string.
                w.Write((byte)5); w.Write(Encoding.ASCII.GetBytes("Front"));
                // The 255 byte and the 0xFFFE word switch to UTF-16; the count 2 is in characters,
                // since four bytes follow and read back as "Ab".
                w.Write((byte)255); w.Write((ushort)0xFFFE); w.Write((byte)2); w.Write(Encoding.Unicode.GetBytes("Ab"));
                // A new-class tag, a ushort 1, the name length 6 and the name; reading it puts
                // CPatrn into the archive's class cache.
                w.Write((ushort)0xFFFF); w.Write((ushort)1); w.Write((ushort)6); w.Write(Encoding.ASCII.GetBytes("CPatrn"));
                // A tag referring to the first cached class, so the second ReadObjectType returns
                // CPatrn with no name bytes following.
                w.Write((ushort)0x8001);
                // A point count of 3 and six floats; the assert expects the leading repeated 0,0
                // only once.
                w.Write((ushort)3); w.Write(0f); w.Write(0f); w.Write(0f); w.Write(0f); w.Write(2f); w.Write(0.5f);
            })));

            Assert.Equal("Front", archive.ReadCString());
            Assert.Equal("Ab", archive.ReadCString());
            Assert.Equal("CPatrn", archive.ReadObjectType());
            Assert.Equal("CPatrn", archive.ReadObjectType());
            var poly = archive.ReadPoly32();
            Assert.Equal(new[] { 0.0, 0.0, 2.0, 0.5 }, poly.SelectMany(p => new[] { p.X, p.Y }));
        }

        [Fact]
        public void ClassTagOutsideTheCacheIsAParseError()
        {
            // The same tag form as the 0x8001 above, but for a second entry, while nothing has
            // been cached yet.
            var archive = new CArchive(new MemoryStream(Bytes(w => w.Write((ushort)0x8002))));

            Assert.Throws<PatParseException>(() => archive.ReadObjectType());
        }

        [Fact]
        public void StripedMaterialKeepsItsOpenedTableAsTheCurrentNest()
        {
            // Version 1, no patterns, one vertically striped material whose only table is the
            // one to open, and no dynamic entities.
            var reader = new PATImporter(new ImportLayers(new Quaneren.Core.Plotting.ToolCollection()));
            // The callback names every pattern "P".
            reader.ProcessPatFile(new MemoryStream(Bytes(w =>
            {
                // According to the comment above, this starts with version 1 and a pattern count
                // of 0; the final ushort 1 counts the materials, as 2 does in the next test.
                w.Write((ushort)1); w.Write((ushort)0); w.Write(0); w.Write((ushort)1);
                w.Write((byte)5); w.Write(Encoding.ASCII.GetBytes("Denim"));
                w.Write(10.0); w.Write(10.0); w.Write(60.0); w.Write(0.0); w.Write(0u);
                w.Write(1); w.Write(0); w.Write(1); w.Write((byte)0); w.Write((ushort)0);
                // The leading 1u is the material kind, which the next test writes as 0 for solid
                // and 1 for striped.
                w.Write(1u); w.Write(0u); w.Write(0.0); w.Write(1.0); w.Write(0.0); w.Write(1.0); w.Write(0.0);
                w.Write((ushort)0);
            })), (p, i) => "P", 40);

            // A single assert checks both that only one nest is made and that it is the same
            // object chosen as current.
            Assert.Same(Assert.Single(reader.Nests), reader.CurrentNest);
        }

        [Fact]
        public void StripedMaterialLeavesTheEarlierMaterialsInstancesInPlace()
        {
            // Version 1, no patterns, a solid material and then a vertically striped one, each
            // with one empty table.
            var reader = new PATImporter(new ImportLayers(new Quaneren.Core.Plotting.ToolCollection()));
            reader.ProcessPatFile(new MemoryStream(Bytes(w =>
            {
                w.Write((ushort)1); w.Write((ushort)0); w.Write(0); w.Write((ushort)2);
                // Each name is paired with its kind word, solid first and then striped, as the
                // comment above orders them.
                foreach (var (name, type) in new[] { ("Denim", 0u), ("Tweed", 1u) })
                {
                    w.Write((byte)5); w.Write(Encoding.ASCII.GetBytes(name));
                    w.Write(10.0); w.Write(10.0); w.Write(60.0); w.Write(0.0); w.Write(0u);
                    w.Write(1); w.Write(0); w.Write(1); w.Write((byte)0); w.Write((ushort)0);
                    w.Write(type); w.Write(0u); w.Write(0.0); w.Write(1.0); w.Write(0.0); w.Write(1.0); w.Write(0.0);
                }
                w.Write((ushort)0);
            })), (p, i) => "P", 40);

            // Order matters: the i-th nest's material must be the i-th instance, so the striped
            // material must not displace the earlier solid one's instance.
            Assert.Equal(reader.Nests.Select(n => n.Material), reader.MaterialInstances);
        }

        [Fact]
        public void CopyOutlineOfAVersion3FileIsReadWithDoubles()
        {
            // Version 3, no patterns, one solid material whose table holds one copy; the copy's
            // outline is two points in doubles.
            var reader = new PATImporter(new ImportLayers(new Quaneren.Core.Plotting.ToolCollection()));
            reader.ProcessPatFile(new MemoryStream(Bytes(w =>
            {
                // Version 3 in the first ushort makes the copy outline use doubles.
                w.Write((ushort)3); w.Write((ushort)0); w.Write(0); w.Write((ushort)1);
                w.Write((byte)5); w.Write(Encoding.ASCII.GetBytes("Denim"));
                w.Write(10.0); w.Write(10.0); w.Write(60.0); w.Write(0.0); w.Write(0u);
                w.Write(1); w.Write(0); w.Write(1); w.Write((byte)0); w.Write((ushort)1);
                // The ushort 2 counts the outline points, 0,0 and 5,2, each written as two
                // doubles.
                w.Write(0); w.Write((ushort)2); w.Write(0.0); w.Write(0.0); w.Write(5.0); w.Write(2.0);
                w.Write(1); w.Write(0); w.Write(0); w.Write(1.0); w.Write(-50.0); w.Write(0.0); w.Write(5.0); w.Write(2.0);
                w.Write(0u); w.Write(0u); w.Write(0.0); w.Write(1.0); w.Write(0.0); w.Write(1.0); w.Write(0.0);
                w.Write((ushort)0);
            })), (p, i) => "P", 40);

            // The whole stream is read into one nest, which shows the doubles were taken at their
            // full width.
            Assert.Single(reader.Nests);
        }

        private static byte[] Bytes(System.Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            // Disposing the writer flushes and closes the stream; MemoryStream.ToArray still
            // returns the bytes after it is closed.
            using (var writer = new BinaryWriter(stream))
                write(writer);
            return stream.ToArray();
        }
    }
}
