using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Defines the source of material replacing a project's material that consumers can interface with.
    /// </summary>
    public interface IProjectMaterialSource
    {
        /// <summary>
        /// Called when the project material has been replaced (synchronized if applicable).
        /// </summary>
        void OnMaterialReplaced(PresentationProject project);
    }
}
