/*
 * Immutable holder that pairs an archive entry name with a file name, a source file on disk and a
 * backup path; the export reads only EntryName and SourceFilePath.
 */
namespace Quaneren.PatternSmith.Preferences.SettingsTransfer
{
    public class FilePathContainer
    {
        public FilePathContainer(string entryName, string fileName, string sourceFilePath, string backupFilePath)
        {
            EntryName = entryName;
            FileName = fileName;
            SourceFilePath = sourceFilePath;
            BackupFilePath = backupFilePath;
        }

        public string EntryName { get; }

        public string FileName { get; }

        public string BackupFilePath { get; }

        public string SourceFilePath { get; }
    }
}
