/*
 * Invokes the UnlockRevoke program's entry point in process with -revokeifunlocker arguments and
 * checks the exit code and error text. An unlocker number out of range or a missing file gives
 * code 1 with the invalid-file message. A file that is not an unlock gives code 1 with a loading
 * exception. An unlock that cannot be decrypted gives code 2 and stays on disk.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace Quaneren.Tests.SmallPrograms
{
    public class UnlockRevokeTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "QuanerenUnlockRevokeTests-" + Guid.NewGuid().ToString("N"));

        public UnlockRevokeTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Runs UnlockRevoke's Main in English and returns its exit code and what it wrote as errors.
        /// </summary>
        private static (int code, string errors) Run(params string[] args)
        {
            TextWriter error = Console.Error;
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            var captured = new StringWriter();
            try
            {
                Console.SetError(captured);
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                // EntryPoint is the Main of the assembly holding BackgroundUnlockerData; its int
                // return is the exit code.
                var code = (int)typeof(UnlockRevoke.BackgroundUnlockerData).Assembly.EntryPoint.Invoke(null, new object[] { args });
                return (code, captured.ToString());
            }
            finally
            {
                // Restoring both in finally means later tests neither write into this StringWriter
                // nor run under the invariant culture, even when Main throws.
                Console.SetError(error);
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void AnUnlockerOutOfRangeAMissingFileOrAFileThatIsNoUnlockIsRefused()
        {
            string notAnUnlock = WriteFile("unlock", "not an unlock");
            const string invalid = "Error: Invalid Unlock File specified, or Unlock File was not specified (Range for -revokeifunlocker is 1-4294967295)";

            // 0 lies below the 1-4294967295 range, and the second path does not exist; both stop
            // with the same message instead of reaching the loading step.
            foreach (var args in new[]
                     {
                         new[] { "-revokeifunlocker", "0", notAnUnlock },
                         new[] { "-revokeifunlocker", "1", Path.Combine(_folder, "missing") },
                     })
            {
                var (code, errors) = Run(args);
                Assert.Equal(1, code);
                Assert.Contains(invalid, errors);
            }

            // 4294967295 is the top of the range, so the number passes and the failure comes from
            // loading text that is no unlock.
            var (readCode, readErrors) = Run("-revokeifunlocker", "4294967295", notAnUnlock);
            Assert.Equal(1, readCode);
            Assert.Contains("exception for command line [Loading]", readErrors);
        }

        [Fact]
        public void AnUnlockItCannotDecryptIsRefusedAndKept()
        {
            // A well-formed version 5 unlock whose key, IV and data were made for no product.
            string unlock = WriteFile("unlock",
                "<Unlock xmlns=\"http://quaneren.com/xml/security\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "<Data>" + Convert.ToBase64String(new byte[64]) + "</Data>" +
                "<IV>" + Convert.ToBase64String(new byte[256]) + "</IV>" +
                "<Key>" + Convert.ToBase64String(new byte[256]) + "</Key>" +
                "<V>5</V></Unlock>");

            var (code, errors) = Run("-revokeifunlocker", "1", unlock);

            Assert.Equal(2, code);
            Assert.Contains("Error: Unable to decrypt the unlock file", errors);
            // The file still exists, so a failed decryption does not delete the unlock.
            Assert.True(File.Exists(unlock));
        }
    }
}
