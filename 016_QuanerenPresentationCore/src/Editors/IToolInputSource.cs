using Quaneren.Presentation.Core.Inputs;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Defines an object that acts as an input source for later tool profile operation.
    /// </summary>
    public interface IToolInputSource
    {
        /// <summary>
        /// Gets the profile manager to be used for input profiles within the tool.
        /// </summary>
        ProfileManager ToolProfileManager { get; }

        /// <summary>
        /// Gets a value indicating whether tool profiles are currently enabled.
        /// </summary>
        /// <remarks>
        /// Enabling tool profiles should allow <see cref="KeyEventArgs"/> to override <see cref="OnToolProfileKeyEvent"/>.
        /// </remarks>
        /// <seealso cref="ProfileManager"/>
        /// <seealso cref="ProfileManagerModel"/>
        bool IsToolProfilesEnabled { get; }

        /// <summary>
        /// Called when a tool profile key event has occurred.
        /// </summary>
        void OnToolProfileKeyEvent(KeyEventArgs e);
    }
}
