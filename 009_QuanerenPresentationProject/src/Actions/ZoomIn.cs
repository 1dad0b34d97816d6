using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.Presentation.Project.Actions
{
    /// <summary>
    /// Performs a zoom in on the current camera view.
    /// </summary>
    public sealed class ZoomIn : Action
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="editor">The associated editor.</param>

        public ZoomIn(IEditor editor) : base(editor)
        {
        }

        #endregion
        #region Members

        /// <summary>
        /// The action ID.
        /// </summary>

        public override string Id
        {
            get { return "ZoomIn"; }
        }

        /// <summary>
        /// The input profiles of this action.
        /// </summary>

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseWheelProfile(Id, WheelDirection.Up);
                // The numeric keypad plus key is a keyboard alternative to the wheel.
                yield return new KeyProfile(Id, System.Windows.Input.Key.Add, KeyState.Up, false);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Invoked by the Editor when all the inputs associated with this action
        /// are detected in the current editor state.
        /// </summary>
        /// <param name="data">The input data.</param>

        public override void Execute(ProfileData data)
        {
            // Only in the plain state; while importing, ZoomInWhileImporting handles the same
            // wheel input.
            if (!(CurrentState is None)) return;
            // Editor is cast to IProjectEditor to reach the tracked input point that serves as the
            // zoom centre.
            Canvas.ZoomIn(((IProjectEditor)Editor).InputEventManager.TrackedPoint.ToVector2());
        }

        #endregion
    }
}
