/*
 * Moves the bitmap preview of entities being imported so that it follows the pointer while the
 * editor is in the DragEntitiesImporting state. The profiles fire on every mouse move, with the
 * button released (hover) or pressed (drag), each with no modifier or with one, two or three
 * modifier keys held. Execute sets the bitmap's transform to the offset of the tracked pointer
 * from the canvas centre.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Quaneren.Presentation.Pattern.States;

using Quaneren.Core.Geometry;


namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviours and commands for the drag entities importing mode.
    /// </summary>
    public sealed class DragEntitiesImporting : Action {

        #region Constructors
        /// <summary>
        /// No state is kept; all data comes from the current state and the input manager on each
        /// call.
        /// </summary>
        public DragEntitiesImporting(IEditor editor) : base(editor, registerLoaded: false) {
        }
        #endregion


        #region Properties
        public override string Id => nameof(DragEntitiesImporting);

        /// <summary>
        /// Eight profiles in total: hover and drag, each as a plain MouseProfile and with the
        /// modifier states One, Two and Three, so holding modifiers does not stop the preview from
        /// following the pointer.
        /// </summary>
        public override IEnumerable<Profile> Profiles {
            get {
                // move
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);

                // drag
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
                // The drag set mirrors the hover set, with the first button state set to Pressed.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Moves the entities to the mouse location when executed.
        /// </summary>
        /// <param name="data">The data associated with the current action.</param>
        public override void Execute(ProfileData data) {
            // Any other state ignores the move, so these profiles do nothing outside importing.
            if (!(CurrentState is States.DragEntitiesImporting dragState)) return;

            // The canvas centre is the reference point, so a pointer at the centre gives a zero
            // translation.
            var center = new Point2d(Canvas.ActualWidth / 2, Canvas.ActualHeight / 2);
            // Example: on an 800 by 600 canvas the centre is (400, 300), and a tracked point at
            // (450, 320) gives a translation of (50, 20).
            var translation = (InputEventManager.TrackedPoint.ToPoint() - center).ToVector2();

            // The transform is replaced rather than added to, so the offset never builds up across
            // moves.
            dragState.BitmapDescription.Transform = SharpDX.Matrix3x2.Translation(translation);
        }
        #endregion
    }
}
