/*
 * Ends a rotation about the centroid while it is in its setup state: it removes every render
 * description of the rotation visual and returns the editor to idle. It fires on a left mouse-up
 * while Alt and Shift of the same side are held, or on release of any Alt or Shift key. In any
 * state other than SetupRotatingEntitiesAboutCentroid it does nothing.
 */
using System.Collections.Generic;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     This action ends rotating entities about its centroid.
    /// </summary>
    public class EndRotatingEntitiesAboutCentroid : Action
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="EndRotatingEntitiesAboutCentroid" /> class.
        /// </summary>
        public EndRotatingEntitiesAboutCentroid(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(EndRotatingEntitiesAboutCentroid);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Each key array pairs keys of one side, so the mouse-up profiles cover only
                // LeftAlt with LeftShift and RightAlt with RightShift.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left, new System.Windows.Input.Key[] { System.Windows.Input.Key.LeftAlt, System.Windows.Input.Key.LeftShift }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left, new System.Windows.Input.Key[] { System.Windows.Input.Key.RightAlt, System.Windows.Input.Key.RightShift }, ModifierKeyState.Two);
                // Releasing any one of these four keys also ends the rotation, even with the left
                // button still down.
                yield return new KeyProfile(Id, System.Windows.Input.Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.RightAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.LeftShift, KeyState.Up, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.RightShift, KeyState.Up, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is SetupRotatingEntitiesAboutCentroid setupRotatingEntitiesAboutCentroid)) return;

            // The visuals are removed before Idle, since the state being left is what holds the
            // rotation visual.
            Canvas.RemoveRenderDescriptions(setupRotatingEntitiesAboutCentroid.RotationVisual.AllRenderDescriptions);

            Idle();
        }
    }
}
