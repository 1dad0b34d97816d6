using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Represents a method that executes the profiles of a profile manager for an input event.
    /// </summary>
    internal delegate void ExecuteProfilesMethod<in T>(ProfileManager manager, T e);
}
