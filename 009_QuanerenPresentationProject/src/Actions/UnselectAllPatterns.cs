using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Project.Features;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.Presentation.Project.Actions
{
    /// <summary>
    /// Having this action allows the user to unselect all selected patterns by
    /// clicking on an area where there is no pattern.
    /// </summary>
    public sealed class UnselectAllPatterns : Action
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="editor">The associated editor.</param>

        public UnselectAllPatterns(IEditor editor)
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
            get { return "UnselectAllPatterns"; }
        }

        /// <summary>
        /// The input profiles of this action.
        /// </summary>

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new MouseProfile(Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left); }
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
            // Only acts when no editor state is active and the keyboard focus was held when the
            // button went down, so a click that merely brings focus to the editor does not clear
            // the selection.
            if (CurrentState is None && InputEventManager.HadKeyboardFocusOnMouseDown)
            {
                // When no pattern is under the cursor and some are selected, the click clears the
                // real selection; virtual selection is left as it is.
                if (SelectedPattern == null && Patterns.Selected.Any())
                {
                    DeselectAllPatterns();
                }
                else
                {
                    // Materialized with ToList so the flags can be reset inside the loop without
                    // changing the sequence being enumerated.
                    var virtuallySelected = Patterns.Where(e => e.Value.IsVirtuallySelected).ToList();
                    if (virtuallySelected.Any())
                    {
                        foreach (var keyValuePair in virtuallySelected)
                            keyValuePair.Value.IsVirtuallySelected = false;
                        // Render and the cleared notification run only when something was
                        // virtually selected, so empty clicks cost no redraw.
                        Canvas.Render();
                        Editor.OnVirtuallySelectedCleared();
                    }
                }
            }
        }

        #endregion
    }
}
