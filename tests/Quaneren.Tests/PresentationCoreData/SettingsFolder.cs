using System;
using System.IO;
using Xunit;

namespace Quaneren.Tests.PresentationCoreData
{
    /// <summary>
    /// The file sources listen to SettingsManager's static events, so their tests run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class SettingsManagerCollection
    {
        public const string Name = "PresentationCoreData settings files";
    }

    /// <summary>
    /// A fresh application data folder per test.
    /// </summary>
    public abstract class SettingsFolder : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "QuanerenSettingsTests-" + Guid.NewGuid());

        protected SettingsFolder()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        protected string PathOf(string fileName) => Path.Combine(Folder, fileName);

        protected void WriteUnreadable(string fileName) => File.WriteAllText(PathOf(fileName), "<not a settings file");
    }
}
