/*
 * Exposes the open project, its file name and whether it is zipped.
 */
namespace Quaneren.Presentation.Core.Data
{
    public interface IProjectFileSource
    {
        PresentationProject Project { get; }
        string FileName { get; }
        bool IsZipFile { get; }
    }
}
