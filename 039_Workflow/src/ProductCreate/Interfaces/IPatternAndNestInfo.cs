using Quaneren.Presentation.Core.Data;

namespace Workflow.ProductCreate.Interfaces
{
    /// <summary>
    /// A project file that lists patterns: where it is and how selection changes are reported.
    /// </summary>
    public interface IPatternInfo
    {
        string GetFullPath();

        string GetRelativePath();

        string GetFileName();

        void PatternSelectionChanged();
    }

    /// <summary>
    /// A project file that lists nests.
    /// </summary>
    public interface INestInfo
    {
        string GetFullPath();

        string GetRelativePath();

        string GetFileName();

        void NestSelectionChanged();
    }

    public interface IPatternAndNestInfo : IPatternInfo, INestInfo
    {
    }

    /// <summary>
    /// A project file shown while a product is edited, with its loaded project.
    /// </summary>
    public interface IProjectFile : IPatternAndNestInfo
    {
        PresentationProject Project { get; }
    }
}
