using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.Presentation.Project.Actions
{
    /// <summary>
    /// Zooms the canvas to fit the bounding box computed using all the objects
    /// within the canvas.
    /// </summary>
    public sealed class ZoomAll : Action
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="editor">The associated editor.</param>

        public ZoomAll(IEditor editor) : base(editor)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The action ID.
        /// </summary>

        public override string Id
        {
            get { return "ZoomAll"; }
        }

        /// <summary>
        /// The input profiles of this action.
        /// </summary>

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Fires on Space release while either Ctrl key is held, so Ctrl+Space fits every
                // object in view.
                yield return new ModifierKeyProfile(Id, Key.Space, KeyState.Up, false, new []{Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One);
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
            // Ignored during any other state so a fit-to-view cannot disturb an operation in
            // progress.
            if (!(CurrentState is None)) return;
            // Canvas may be null before the view is attached; the null check makes the action a
            // no-op then.
            Canvas?.ZoomAll();
        }

        #endregion
    }
}
