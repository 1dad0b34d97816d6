using System;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.CadShotVision.Presentation;

namespace Quaneren.CadShotVision.Screens
{
    /// <summary>
    /// Defines a host for editor screens.
    /// </summary>
    public interface IEditorScreenHost : IScreenHost
    {
        ICadShotEditor Editor { get; }

        /// <summary>
        /// Raised before and after the current screen switches, so editor state can be saved and
        /// restored around it.
        /// </summary>
        event EventHandler CurrentScreenChanging;

        event EventHandler CurrentScreenChanged;
    }
}
