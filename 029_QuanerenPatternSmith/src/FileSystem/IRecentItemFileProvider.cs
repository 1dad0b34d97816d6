namespace Quaneren.Presentation.Core.FileSystem
{
    /// <summary>
    /// Where the recent and pinned lists and the project previews are kept.
    /// </summary>
    public interface IRecentItemFileProvider
    {
        string RecentProjectsFilePath { get; }

        string PinnedRecentProjectsFilePath { get; }

        string RecentFoldersFilePath { get; }

        string PinnedRecentFoldersFilePath { get; }

        string PreviewsPath { get; }
    }
}
