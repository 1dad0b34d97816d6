using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.Presentation.Project.Actions
{
    /// <summary>
    /// Zooms the view to the selected patterns when F12 is released, only in the plain state.
    /// </summary>
    public sealed class ZoomSelectedPatterns : Action
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="editor">The associated editor.</param>

        public ZoomSelectedPatterns(IEditor editor)
            : base(editor)
        {
        }

        #endregion
        #region Members

        /// <summary>
        /// The action ID.
        /// </summary>

        public override string Id
        {
            get { return "ZoomSelectedPatterns"; }
        }

        /// <summary>
        /// The input profiles of this action.
        /// </summary>

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new KeyProfile(Id, System.Windows.Input.Key.F12, KeyState.Up, false); }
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
            // Any other state ignores the key so an ongoing operation keeps its view.
            if (CurrentState is None)
            {
                ZoomSelected();
            }
        }

        #endregion
    }
}
