namespace Quaneren.Presentation.Core.FileSystem
{
    /// <summary>
    /// The window that opens and imports the files of the recent lists.
    /// </summary>
    public interface IRecentItemHost
    {
        bool CanOpenFile(string fileName);

        void OpenFile(string fileName);

        bool CanImportFile(string fileName);

        void ImportFile(string fileName);
    }
}
