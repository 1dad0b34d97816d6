using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Imaging.Tools
{
    /// <summary>
    /// An implementation of <see cref="ProfileTool"/> that is intended to be used by creation tools or other tools that perform direct actions in <see cref="HandleMouseMove"/>,
    /// and which usually end upon <see cref="HandleMouseDown"/>.
    /// </summary>
    public abstract class PreviewToolBase : ProfileTool
    {
        #region Protected Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="PreviewToolBase"/>.
        /// </summary>
        /// <param name="editor">The editor associated with this object.</param>
        protected PreviewToolBase(IEditor editor)
            : base(editor)
        {
        } 
        #endregion

        #region Protected Methods
        /// <summary>
        /// Gets a collection of <see cref="Profile"/> objects whose purpose is to exit the tool.
        /// </summary>
        protected IEnumerable<Profile> GetBackProfiles()
        {
            // Escape and a right-button release both map to BackId, so either one cancels the
            // tool.
            yield return new KeyProfile(BackId, Key.Escape, KeyState.Down, false);
            // Fires on mouse up when the changed button is the right one; mouse-up profiles are
            // matched by the changed button, not by button states.
            yield return new MouseProfile(BackId, MouseEvent.MouseUp, MouseButton.Right);
        }
        #endregion

        #region ProfileTool Implementation

        /// <summary>
        /// Gets the profiles required of this tool.
        /// </summary>
        protected override IEnumerable<Profile> GetProfiles()
        {
            // The move profile requires both buttons to be released, so moves during a drag do not
            // reach HandleMouseMove.
            yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, System.Windows.Input.MouseButtonState.Released, System.Windows.Input.MouseButtonState.Released);
            // A left-button press, with the right button released, accepts the tool.
            yield return new MouseProfile(MouseDownId, MouseEvent.MouseDown, System.Windows.Input.MouseButtonState.Pressed, System.Windows.Input.MouseButtonState.Released);
            foreach (var profile in GetBackProfiles())
            {
                yield return profile;
            }
        }

        /// <summary>
        /// Gets an action based on the specified <paramref name="id"/>.
        /// </summary>
        protected override Action<ProfileData> GetAction(string id)
        {
            // Each id yielded by GetProfiles must be handled here; otherwise the ProfileTool
            // constructor throws.
            if (id == MouseMoveId)
            {
                return HandleMouseMove;
            }
            if (id == BackId)
            {
                return HandleBack;
            }
            if (id == MouseDownId)
            {
                return HandleMouseDown;
            }
            throw new InvalidOperationException($"No action for input id: {id}");
        }

        /// <summary>
        /// Invokes <see cref="ProfileTool.Accept"/>.
        /// </summary>
        [UsedImplicitly]
        protected virtual void HandleMouseDown(ProfileData data)
        {
            Accept();
        }

        /// <summary>
        /// Invokes <see cref="ProfileTool.Cancel"/>.
        /// </summary>
        [UsedImplicitly]
        private void HandleBack(ProfileData data)
        {
            Cancel();
        }
        #endregion

        /// <summary>
        /// Occurs when the MouseMove input is triggered.
        /// </summary>
        [UsedImplicitly]
        protected abstract void HandleMouseMove(ProfileData data);
    }
}
