/*
 * Reads the firmware files for one product out of a zip archive on disk. The product name, taken
 * from a MachineVersionInfo at construction, picks a folder inside the archive. Each getter builds
 * a regular expression from that name and a file identifier and passes it to GetEntryStream. That
 * helper opens the archive again on every call, takes the first entry whose full path matches, and
 * copies it into a MemoryStream. The returned stream therefore outlives the archive, and the
 * caller owns it. A missing entry and any exception both come back as null, or as false in
 * HasExtraFiles.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using Quaneren.Core.IO;
using System.IO.Compression;
using System.Globalization;

namespace Quaneren.Plotting.Info
{
    public class FirmwareInfo
    {
        private const string InitFileIdentifier = "Init";
        private const string KdmFileIdentifier = "KDM";
        private const string TelnetFileIdentifier = "Telnet";
        private const string DriverFileIdentifier = "driver";
        private const string VersionInfoXml = "VersionInfo.xml";
        private const string MachineVersXml = "MachineVers.xml";
        private readonly string _zipFilePath;
        private readonly string _productName;

        /// <summary>
        /// Only the product name is kept from info. The zip path is not checked until an entry is
        /// read.
        /// </summary>
        public FirmwareInfo(string zipFilePath, MachineVersionInfo info)
        {
            _zipFilePath = zipFilePath;
            _productName = info.ProductName;
        }

        public string ProductName
        {
            get { return _productName; }
        }

        public string ZipFilePath
        {
            get { return _zipFilePath; }
        }

        /// <summary>
        /// Opens the archive directly instead of going through GetEntryStream, because it only
        /// needs to know whether any driver or telnet entry exists. Any failure, such as a missing
        /// or locked file, reads as false.
        /// </summary>
        public bool HasExtraFiles
        {
            get
            {
                try
                {
                    string driverPattern = GetRegexSearchPattern(_productName, DriverFileIdentifier);
                    string telnetPattern = GetRegexSearchPattern(_productName, TelnetFileIdentifier);

                    using (var swResult = FileUtilities.CallabexOpenStream(_zipFilePath,
                                                                      FileMode.Open,
                                                                      FileAccess.Read,
                                                                      FileShare.None,
                                                                      3,
                                                                      100,
                                                                      true))
                    using (var archive = new ZipArchive(swResult.Stream, ZipArchiveMode.Read))
                    {
                        return archive.Entries.FirstOrDefault(e => Regex.IsMatch(e.FullName, driverPattern) || Regex.IsMatch(e.FullName, telnetPattern)) != null;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        public Stream GetVersionInfoStream()
        {
            // The four backslashes in the verbatim format become a regex escape that matches one
            // literal backslash. For a product "A/B", the slash is dropped and the pattern matches
            // a path containing AB, a backslash, then VersionInfo.xml. The unescaped dot matches
            // any character.
            string regexPattern = string.Format(CultureInfo.InvariantCulture, @"{0}\\\\{1}", _productName.Replace("/", ""), VersionInfoXml);
            return GetEntryStream(_zipFilePath, regexPattern);
        }

        public Stream GetInitStream()
        {
            return GetMicroCodeArchiveStream(_zipFilePath, _productName, InitFileIdentifier);
        }

        public Stream GetKdmStream()
        {
            return GetMicroCodeArchiveStream(_zipFilePath, _productName, KdmFileIdentifier);
        }

        public Stream GetTelnetStream()
        {
            return GetMicroCodeArchiveStream(_zipFilePath, _productName, TelnetFileIdentifier);
        }

        public Stream GetDriverStream()
        {
            return GetMicroCodeArchiveStream(_zipFilePath, _productName, DriverFileIdentifier);
        }

        /// <summary>
        /// Returns null when the entry is missing, unreadable or not valid XML for the serializer,
        /// because LoadXml turns its own errors into null. The entry stream is disposed on both
        /// paths.
        /// </summary>
        public MachineVersionInfo GetMachineInfo()
        {
            string regexPattern = string.Format(CultureInfo.InvariantCulture, @"{0}\\\\{1}", _productName.Replace("/", ""), VersionInfoXml);
            using (var stream = GetEntryStream(_zipFilePath, regexPattern))
            {
                if (stream != null)
                {
                    return MachineVersionInfo.LoadXml(XmlReader.Create(stream));
                }

                return null;
            }
        }

        public MachineVersionList GetMachineInfoList()
        {
            return GetMachineInfoList(_zipFilePath);
        }

        /// <summary>
        /// Uses GetMachineInfo's result without a null check, so this throws unless the archive
        /// holds a parsable VersionInfo.xml for this product.
        /// </summary>
        public void GetVersionNumbers(out string initVersion, out string kdmVersion)
        {
            MachineVersionInfo info = GetMachineInfo();
            initVersion = info.InitVersion;
            kdmVersion = info.KdmVersion;
        }

        /// <summary>
        /// The file name itself is used as an unanchored regex, so the first entry whose path
        /// contains MachineVers.xml in any folder is used. Returns null when there is none or when
        /// reading fails.
        /// </summary>
        public static MachineVersionList GetMachineInfoList(string zipFilePath)
        {
            using (var stream = GetEntryStream(zipFilePath, MachineVersXml))
            {
                if (stream != null)
                {
                    return MachineVersionList.LoadExternalXml(stream);
                }

                return null;
            }
        }

        private static Stream GetMicroCodeArchiveStream(string zipFilePath, string productName, string fileIdentifier)
        {
            string regexPattern = GetRegexSearchPattern(productName, fileIdentifier);
            return GetEntryStream(zipFilePath, regexPattern);
        }

        /// <summary>
        /// Builds the pattern from the product name without slashes, a backslash, any run of word
        /// characters, the identifier, more word characters, any single character, and uc. For
        /// product X and identifier Init, an entry path X\V2Init01.uc matches. Matching is
        /// case-sensitive and unanchored, so text before the product name is also allowed.
        /// </summary>
        private static string GetRegexSearchPattern(string productName, string fileIdentifier)
        {
            return string.Format(CultureInfo.InvariantCulture,
                                 @"{0}\\\\{2}*{1}{2}*.uc",
                                 productName.Replace("/", ""),
                                 fileIdentifier,
                                 @"(\w)");
        }

        /// <summary>
        /// The matched entry is copied fully into memory so that it stays readable after the
        /// archive and file are disposed at the end of this block.
        /// </summary>
        private static Stream GetEntryStream(string zipFilePath, string regexPattern)
        {
            try
            {
                // FileShare.None keeps other openers off the zip file while it is read.
                using (var swResult = FileUtilities.CallabexOpenStream(zipFilePath,
                                                                  FileMode.Open,
                                                                  FileAccess.Read,
                                                                  FileShare.None,
                                                                  3,
                                                                  100,
                                                                  true))
                using (var archive = new ZipArchive(swResult.Stream, ZipArchiveMode.Read))
                {
                    var entry = archive.Entries.FirstOrDefault(e => Regex.IsMatch(e.FullName, regexPattern));
                    if (entry == null)
                    {
                        return null;
                    }

                    var memoryStream = new MemoryStream();
                    using (var entryStream = entry.Open())
                    {
                        entryStream.CopyTo(memoryStream);
                    }

                    // Rewound so callers start reading at the beginning rather than at the end
                    // position left by CopyTo.
                    memoryStream.Position = 0;
                    return memoryStream;
                }
            }
            catch
            {
                // Every exception, from opening the file to copying the entry, becomes null, so
                // callers cannot tell an I/O failure from a missing entry.
                return null;
            }
        }
    }
}
