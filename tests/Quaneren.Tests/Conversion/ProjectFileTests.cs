/*
 * Writes a zip whose only entry is version.xml and checks that ProjectFileUtility.LoadAsProject
 * rejects it with an InvalidDataException whose message names project.xml.
 */
using System;
using System.IO;
using System.IO.Compression;
using Quaneren.Conversion.Project;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// Project zips as LoadAsProject opens them: the archive check before reading.
    /// </summary>
    public class ProjectFileTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives each test instance its own file, and Dispose deletes it after
        /// the test.
        /// </summary>
        private readonly string _fileName = Path.Combine(Path.GetTempPath(), "project-" + Guid.NewGuid().ToString("N") + ".zip");

        public void Dispose()
        {
            File.Delete(_fileName);
        }

        [Fact]
        public void ZipWithoutProjectXmlIsRejectedAsCorrupt()
        {
            // Disposing the archive finishes writing the zip before LoadAsProject opens it.
            using (var archive = ZipFile.Open(_fileName, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("version.xml").Open()))
                    writer.Write("<version/>");
            }

            var e = Assert.Throws<InvalidDataException>(() => ProjectFileUtility.LoadAsProject(_fileName, false, null, 100));
            Assert.Contains("project.xml", e.Message);
        }
    }
}
