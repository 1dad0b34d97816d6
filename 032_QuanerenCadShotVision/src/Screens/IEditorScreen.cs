using Quaneren.CadShotVision.Presentation;

namespace Quaneren.CadShotVision.Screens
{
    /// <summary>
    /// Defines an app screen that requires an editor.
    /// </summary>
    internal interface IEditorScreen
    {
        /// <summary>
        /// This exposes the concrete editor class, not ICadShotEditor.
        /// </summary>
        CadShotEditor Editor { get; }
    }
}
