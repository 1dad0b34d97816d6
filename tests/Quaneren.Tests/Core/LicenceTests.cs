/*
 * Tests RightsManagementBase through a minimal subclass whose unlock folder is a fresh temporary
 * directory for each test instance. With no unlock file, every status query reports the product as
 * unable to load or locked. An unlock file that parses but cannot be decrypted for these rights is
 * refused with DecryptionError. PalmPrint2.Match is checked against a threshold of hardware ids
 * held in common.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quaneren.Security;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class LicenceTests : IDisposable
    {
        /// <summary>
        /// A product's rights as the programs derive them, with an unlock folder of its own and
        /// no key parameters at all.
        /// </summary>
        private sealed class ProductRights : RightsManagementBase
        {
            /// <summary>
            /// The folder comes from the constructor, so each test instance reads and writes only
            /// its own unlock file.
            /// </summary>
            private readonly string _unlockPath;

            public ProductRights(string unlockPath)
            {
                _unlockPath = unlockPath;
            }

            public override byte[] Unlock4ObfuscationParameters => new byte[0];
            public override byte[] Unlock4PublicUnlockParameters => new byte[0];
            public override byte[] Unlock5ObfuscationParameters => new byte[0];
            public override byte[] Unlock5PublicUnlockParameters => new byte[0];
            public override byte[] Unlock5PublicSigningParameters => new byte[0];
            public override string UnlockPath => _unlockPath;
            public override string UnlockProductId => "PatternSmith";
        }

        /// <summary>
        /// The "N" format writes the GUID without hyphens.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "QuanerenLicenceTests-" + Guid.NewGuid().ToString("N"));
        private readonly ProductRights _rights;

        public LicenceTests()
        {
            Directory.CreateDirectory(_folder);
            _rights = new ProductRights(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void WithoutAnUnlockFileTheProductStaysLocked()
        {
            // The new folder holds no unlock file. Loading therefore fails with UnableToLoad, and
            // features, the application plugin and an arbitrary feature all read as locked.
            Assert.Equal(PermissionStatus.UnableToLoad, _rights.GetUnlockStatus());
            Assert.False(_rights.AreFeaturesAvailable());
            Assert.False(_rights.IsPluginAvailable(Authorization.ApplicationRightsId));
            Assert.Equal(ApplicationUnlockedStatus.Locked,
                _rights.GetUnlockStatus(new UnlockableFeature("Slicer", Guid.NewGuid(), "Slicer.png", false)));
            // GetUnlockStatusString returns a tuple, and its lockStatus must be the deactivated
            // text. The next line makes sure that text is not empty.
            Assert.Equal(SecurityStrings.UnlockStatusDeactivated, _rights.GetUnlockStatusString().lockStatus);
            Assert.False(string.IsNullOrEmpty(SecurityStrings.UnlockStatusDeactivated));
        }

        [Fact]
        public void AnUnlockThatCannotBeDecryptedIsRefused()
        {
            // A well-formed version 5 unlock whose key, IV and data were not made for these rights.
            File.WriteAllText(_rights.UnlockFilePath,
                "<Unlock xmlns=\"http://quaneren.com/xml/security\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "<Data>" + Convert.ToBase64String(new byte[64]) + "</Data>" +
                "<IV>" + Convert.ToBase64String(new byte[256]) + "</IV>" +
                "<Key>" + Convert.ToBase64String(new byte[256]) + "</Key>" +
                "<V>5</V></Unlock>");

            // LoadUnlock returns no unlock and reports why through status. GetUnlockStatus must
            // then reach the same DecryptionError for the file at UnlockFilePath.
            Assert.Null(Unlock.LoadUnlock(_rights.UnlockFilePath, _rights, out PermissionStatus status));
            Assert.Equal(PermissionStatus.DecryptionError, status);

            Assert.Equal(PermissionStatus.DecryptionError, _rights.GetUnlockStatus());
            Assert.False(_rights.AreFeaturesAvailable());
            Assert.Equal(SecurityStrings.UnlockStatusFailedToDecrypt, _rights.GetUnlockStatusString().lockStatus);
        }

        [Fact]
        public void APalmPrintMatchesOnlyWithThreeHardwareIdsInCommon()
        {
            // Each print lists one id per kind of hardware. otherComputer shares two ids with
            // licensed, while newDisk shares three.
            var licensed = new PalmPrint2("PatternSmith", false, new List<string> { "MB-1" }, new List<string> { "CPU-1" },
                new List<string> { "NIC-1" }, new List<string> { "HD-1" });
            var otherComputer = new PalmPrint2("PatternSmith", false, new List<string> { "MB-1" }, new List<string> { "CPU-1" },
                new List<string> { "NIC-2" }, new List<string> { "HD-2" });
            var newDisk = new PalmPrint2("PatternSmith", false, new List<string> { "MB-1" }, new List<string> { "CPU-1" },
                new List<string> { "NIC-1" }, new List<string> { "HD-2" });

            // With 3 as the threshold, two shared ids are not enough and three are.
            Assert.False(otherComputer.Match(licensed, 3));
            Assert.True(newDisk.Match(licensed, 3));
        }
    }
}
