/*
 * Cancels snapping entities on a right-button mouse-down with one Ctrl key held. In the
 * snap-entities state, it shows the geometry points again when the snapped point belongs to a font
 * entity. It then disables snapping and sets the canceled-operation state.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using System.Collections.Generic;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Pattern.States;
using static Quaneren.Presentation.Core.Editors.EntityParts;
using System.Windows.Input;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelSnappingEntities : Action
    {
        public CancelSnappingEntities(IEditor editor) : base(editor, false) { }

        public override string Id { get; } = "CancelSnappingEntities";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed,
                    MouseButtonState.Released, MouseButton.Right, 1, new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.SnapEntities snap))
                return;

            // With the null-conditional, the type test fails when ParentVisual is null, so the
            // next line only runs for a visual whose entity is a FontEntity. Points of other
            // entity types keep their visibility as is.
            if (snap.InteractivePoint.ParentVisual?.Entity is FontEntity)
                snap.InteractivePoint.ParentVisual.GeometryPoints.ForEach(p => p.IsVisible = true);

            SnapController.Disable(true);
            
            CurrentState = new OperationCanceled(isNotCancelingWithLeftMouseDown: false);
        }
    }
}
