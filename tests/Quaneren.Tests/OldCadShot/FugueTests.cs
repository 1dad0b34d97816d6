/*
 * Exercises module discovery and launching against a real child process. Each test instance gets
 * its own temporary root and product code. An echo module is compiled at run time into an install
 * folder, and its location is recorded under an uninstall registry key in the current user's hive
 * named by the product code. A manifest carrying that code is written to a data folder. Discovery
 * turns the manifests into modules and Host runs an entry point, handing its output to a callback
 * the test waits on. Dispose restores the current directory, which the tests change, and removes
 * the registry key and the temporary root.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using Microsoft.Win32;
using Quaneren.Fugue;
using Xunit;

namespace Quaneren.Tests.OldCadShot
{
    public class FugueTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "FugueTests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The same braced upper-case code names the registry key and fills the manifest's Guid
        /// attribute; the manifest holds no path, so the install folder reaches discovery only
        /// through this link.
        /// </summary>
        private readonly string _productCode = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        private readonly string _currentDirectory = Directory.GetCurrentDirectory();

        private string UninstallKey
        {
            get { return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + _productCode; }
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_currentDirectory);
            // The false argument keeps this from throwing when a test never created the key.
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKey, false);
            try
            {
                // An IOException, such as one for a file still held open, is ignored so cleanup
                // cannot fail the test.
                Directory.Delete(_root, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Installs a module that answers its input over the host pipe: its executable in an
        /// install folder recorded for its product code, its manifest in the data folder.
        /// </summary>
        private string InstallEchoModule(string dataFolder, string capability)
        {
            string install = Path.Combine(_root, "Program Files", "Echo");
            Directory.CreateDirectory(install);
            string fugue = typeof(Client).Assembly.Location;
            // The Fugue assembly is copied beside the executable so the compiled module can load
            // Client when it runs.
            File.Copy(fugue, Path.Combine(install, Path.GetFileName(fugue)));

            CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", fugue })
            {
                GenerateExecutable = true,
                OutputAssembly = Path.Combine(install, "Echo.exe")
            };
            // When started by a host, the module sends back "echo:" followed by the input it was
            // given; run any other way it does nothing.
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "public static class Program { public static void Main() { " +
                "if (Quaneren.Fugue.Client.IsHosted) Quaneren.Fugue.Client.SendToHost(\"echo:\" + Quaneren.Fugue.Client.GetInput()); } }");
            // Only errors fail the compile check; warnings are allowed.
            Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning));

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(UninstallKey))
                key.SetValue("InstallLocation", install);

            // Each manifest sits in its own subfolder of the data folder under the same file name.
            string manifestFolder = Path.Combine(dataFolder, "Echo");
            Directory.CreateDirectory(manifestFolder);
            File.WriteAllText(Path.Combine(manifestFolder, "manifest.xml"),
                "<Module xmlns=\"http://quaneren.com/fugue/manifest\" Guid=\"" + _productCode + "\">" +
                "<Name>Echo</Name><DisplayName>Echo module</DisplayName><Version>1.0</Version>" +
                "<Capability><Name>" + capability + "</Name><Versions><Version>1.0</Version></Versions></Capability>" +
                "</Module>");
            return Path.Combine(install, "Echo.exe");
        }

        [Fact]
        public void ModuleFromManifestRunsAndAnswersOverThePipe()
        {
            string data = Path.Combine(_root, "Data");
            string exe = InstallEchoModule(data, "Pattern");
            // The manifest schema is looked up in the current directory.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(FugueTests).Assembly.Location));

            // Single also proves that discovery found exactly one manifest.
            Module module = Discovery.GetModuleDefinitions(data, "manifest.xml").Single();
            Assert.Equal("Echo", module.Name);
            Assert.Equal(CapabilityName.Pattern, module.Capability.Name);
            Assert.Equal(Path.GetFullPath(exe), Path.GetFullPath(module.EntryPoint));

            string output = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                Host.LaunchModuleAsync(module.EntryPoint, "<project/>", result =>
                {
                    output = result;
                    done.Set();
                });
                // The callback sets output before signalling, so after a successful wait the value
                // is visible here; 20 seconds bounds a module that never answers.
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)), "the module's output did not arrive");
            }
            Assert.Equal("echo:<project/>", output);
        }

        [Fact]
        public void ManifestsThatDoNotMatchTheSchemaAreSkipped()
        {
            string data = Path.Combine(_root, "Data");
            InstallEchoModule(data, "Pattern");
            // The bad manifest shares the echo module's product code, so only its content differs.
            string bad = Path.Combine(data, "Bad");
            Directory.CreateDirectory(bad);
            // No Name, and a capability the schema does not know.
            File.WriteAllText(Path.Combine(bad, "manifest.xml"),
                "<Module xmlns=\"http://quaneren.com/fugue/manifest\" Guid=\"" + _productCode + "\">" +
                "<Capability><Name>Sewing</Name></Capability></Module>");
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(FugueTests).Assembly.Location));

            Assert.Equal(new[] { "Echo" }, Discovery.GetModuleDefinitions(data, "manifest.xml").Select(m => m.Name).ToArray());
        }

        [Fact]
        public void TheCurrentDirectoryIsRestoredWhenAModuleFails()
        {
            string install = Path.Combine(_root, "Program Files", "Failing");
            Directory.CreateDirectory(install);
            // This module never uses Client and fails at once by throwing from Main.
            CompilerParameters parameters = new CompilerParameters(new[] { "System.dll" })
            {
                GenerateExecutable = true,
                OutputAssembly = Path.Combine(install, "Failing.exe")
            };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "public static class Program { public static void Main() { throw new System.InvalidOperationException(\"failed\"); } }");
            Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
            string before = Directory.GetCurrentDirectory();

            // The module's failure reaches the caller.
            Assert.Throws<InvalidOperationException>(() => Host.LaunchModuleAsync(parameters.OutputAssembly, "<project/>"));

            Assert.Equal(before, Directory.GetCurrentDirectory());
        }
    }
}
