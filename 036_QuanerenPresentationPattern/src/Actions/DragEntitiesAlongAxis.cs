namespace Quaneren.Presentation.Pattern.Actions
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.Rendering.Extensions;
    using Quaneren.Presentation.Pattern.States;
    using GalaSoft.MvvmLight.Ioc;
    using SharpDX;
    /// <summary>
    /// Defines an action that performs the 'drag along axis' operation.
    /// </summary>
    public sealed class DragEntitiesAlongAxis : Action
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DragEntitiesAlongAxis"/> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        public DragEntitiesAlongAxis(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// Gets the unique ID of this action.
        /// </summary>
        public override string Id { get; } = nameof(DragEntitiesAlongAxis);

        /// <summary>
        /// Gets the profiles that represent the inputs that are awaited to execute this
        /// action.
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    SetupId,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftShift, Key.RightShift },
                    ModifierKeyState.One);
                // Ctrl presses re-run Execute so the constrained position is recomputed without
                // waiting for the mouse to move.
                yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Down, false);
                yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Down, false);
            }
        }

        /// <summary>
        /// Executes this action.
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Only the setup profile starts the along-axis drag, and only while a plain drag is
            // already in progress; the Ctrl key profiles fall through to the update below.
            if (CurrentState is States.DragEntities && data.Profile.ID == SetupId)
            {
                Run<BeginDraggingEntitiesAlongAxis>(data);
                return;
            }

            // Any other state means no along-axis drag is active, so key and mouse events are
            // ignored here.
            if (!(CurrentState is States.DragEntitiesAlongAxis dragState))
            {
                return;
            }

            // The tracked point is projected onto the constrained axis through the drag start, so
            // the offset from the start lies along that axis only.
            var displacement =
                (DragGeometryPointsAlongAxis
                     .GetConstrainedAxisPosition(dragState.PreviousState.StartPoint.ToPoint(),
                                                 InputEventManager.TrackedPoint.ToPoint()) -
                 dragState.PreviousState.StartPoint.ToPoint()).ToVector2();
            // The transform is a translation from the start point, not from the last position, so
            // it replaces rather than accumulates the offset.
            dragState.PreviousState.BitmapDescription.Transform = Matrix3x2.Translation(displacement);
            SelectionCenterPoint.Transform(displacement);
        }
    }
}
