using System;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Inputs
{
    /// <summary>
    /// Holds the data passed to the action of an invoked profile.
    /// </summary>
    public class ProfileData
    {
        /// <summary>
        /// Creates a new instance for the specified profile and input event.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="eventArgs"></param>
        public ProfileData(Profile profile, InputEventArgs eventArgs)
        {
            // Both values are required. Actions can rely on Profile and EventArgs never being
            // null.
            Profile = profile ?? throw new ArgumentNullException(nameof(profile));
            EventArgs = eventArgs ?? throw new ArgumentNullException(nameof(eventArgs));
        }

        /// <summary>
        /// Gets the invoked profile.
        /// </summary>
        public Profile Profile { get; }

        /// <summary>
        /// Gets the input event that caused the profile to be invoked.
        /// </summary>
        public InputEventArgs EventArgs { get; }

        /// <summary>
        /// Gets or sets whether the action handled the input.
        /// </summary>
        public bool IsHandled { get; set; }
    }
}
