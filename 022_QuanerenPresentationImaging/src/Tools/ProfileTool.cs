using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Imaging.Tools
{
    /// <summary>
    /// An implementation of <see cref="EditorTool"/> that performs actions based upon mouse inputs and tracks all necessary profile ids used.
    /// </summary>
    public abstract class ProfileTool : EditorTool
    {
        #region Protected Fields
        /// <summary>
        /// Returns the identifier for the MouseDown <see cref="Profile"/>.
        /// </summary>
        protected const string MouseDownId = "MouseDown";
        /// <summary>
        /// Returns the identifier for the MouseMove <see cref="Profile"/>.
        /// </summary>
        protected const string MouseMoveId = "MouseMove";
        /// <summary>
        /// Returns the identifier for the MouseDownMove <see cref="Profile"/>.
        /// </summary>
        protected const string MouseDownMoveId = "MouseDownMove";
        /// <summary>
        /// Returns the identifier for the MouseUp <see cref="Profile"/>.
        /// </summary>
        protected const string MouseUpId = "MouseUp";
        /// <summary>
        /// Returns the identifier for the Escape <see cref="Profile"/>.
        /// </summary>
        protected const string BackId = "Escape";
        #endregion

        #region Private Variables
        /// <summary>
        /// Each tool owns its input manager, and Cleanup must be called to drop its profiles.
        /// </summary>
        private readonly InputEventManager _inputEventManager = new InputEventManager();
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="ProfileTool"/>.
        /// </summary>
        /// <param name="editor">The editor associated with this object.</param>
        protected ProfileTool(IEditor editor)
            : base(editor)
        {
            // Runs before the derived constructors, so GetProfiles and GetAction overrides run
            // before subclass fields are set. They must not depend on state that the subclass
            // constructor initializes.
            _inputEventManager.Initialize(Editor.View, Editor.Canvas);
            InitializeProfiles();
        } 
        #endregion

        #region Implementation
        /// <summary>
        /// Gets a filtered list of <see cref="Profile"/> objects required by this object.
        /// </summary>
        protected abstract IEnumerable<Profile> GetProfiles();

        /// <summary>
        /// Gets the action for the specified input identifier.
        /// </summary>
        /// <param name="id">An identifier used to track down a specific <see cref="Profile"/>.</param>
        protected abstract Action<ProfileData> GetAction(string id);

        /// <summary>
        /// Initializes the <see cref="Profile"/> objects.
        /// </summary>
        private void InitializeProfiles()
        {
            // Initialize inputs
            foreach (var profile in GetProfiles())
            {
                // The action is resolved once, at registration. An id without an action throws
                // during construction.
                _inputEventManager.ProfileManager.AddProfile(profile, GetAction(profile.ID));
            }
        }

        /// <summary>
        /// Performs a clean-up action that clears all inputs and removes all event handlers.
        /// </summary>
        public override void Cleanup()
        {
            // Profiles are cleared before the base resets the cursor and status, so no input
            // arrives after the reset.
            _inputEventManager.ProfileManager.Clear();
            base.Cleanup();
        } 
        #endregion
    }
}
