using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;

using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviours and commands for the enable panning entities importing mode.
    /// </summary>
    public sealed class EnablePanningEntitiesImporting : Action {

        #region Constructors

        public EnablePanningEntitiesImporting(IEditor editor) : base(editor, registerLoaded: false) {
        }
        #endregion


        #region Properties
        public override string Id => nameof(EnablePanningEntitiesImporting);

        /// <summary>
        /// Panning during an import starts on Space or on a right mouse-down.
        /// </summary>
        public override IEnumerable<Profile> Profiles {
            get {
                yield return new KeyProfile(Id, Key.Space, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Switches the environment into pan mode when executed.
        /// </summary>
        /// <param name="data">The data associated with the current action.</param>
        public override void Execute(ProfileData data) {
            // Panning can only start from the importing drag state.
            if (!(CurrentState is States.DragEntitiesImporting dragState)) return;

            Canvas.Pan(true);
            // The new state keeps the current tracked point as its start, and PanEntitiesImporting
            // measures each pan offset from it.
            CurrentState = new States.PanEntitiesImporting(dragState, InputEventManager.TrackedPoint);

            // add the bitmap description and move it to the origin along with all other
            // render descriptions on the pattern. then translate the canvas
            TranslateBitmapDescriptionByTrackedPoint(dragState.BitmapDescription);
        }
        #endregion
    }
}
