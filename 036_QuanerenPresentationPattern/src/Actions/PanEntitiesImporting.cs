using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviours and commands for the pan entities importing mode.
    /// </summary>
    public sealed class PanEntitiesImporting : Action {

        #region Constructors

        public PanEntitiesImporting(IEditor editor) : base(editor, registerLoaded: false) {
        }
        #endregion


        #region Properties
        public override string Id => nameof(PanEntitiesImporting);

        /// <summary>
        /// Both a plain hover and a right-button drag pan while importing.
        /// </summary>
        public override IEnumerable<Profile> Profiles {
            get {
                // pan - hover
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
                // pan - drag
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Pressed);
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Moves the entities to the mouse location when executed.
        /// </summary>
        /// <param name="data">The data associated with the current action.</param>
        public override void Execute(ProfileData data) {
            // Only the importing pan state reacts; any other state is ignored.
            if (!(CurrentState is States.PanEntitiesImporting panState)) return;

            // add the bitmap description and move it to the origin along with all other
            // render descriptions on the pattern. then translate the canvas
            TranslateBitmapDescriptionByTrackedPoint(panState.DragState.BitmapDescription);

            // The pan is the total offset from the pan start point, not the step since the last
            // move. For example, a start of (100,100) and a current point of (130,90) pan by
            // (30,-10).
            var translation = InputEventManager.TrackedPoint - panState.StartPoint;
            Canvas.Pan(translation.ToVector2());
        }
        #endregion
    }
}
