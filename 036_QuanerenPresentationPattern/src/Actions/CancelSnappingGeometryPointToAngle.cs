/*
 * Cancels snapping a single geometry point to an angle, triggered by a right-button mouse-down
 * with the left Ctrl and Alt keys or with the right pair. It shows the entity's path, perimeter,
 * dynamic-entity and notch visuals again and puts the point back at its saved position. It also
 * removes the bitmap-rendering flag and clears geometry mutation functions. Finally it disables
 * snapping, removes the snap point visuals, sets the canceled-operation state and restores the
 * point's cursor.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelSnappingGeometryPointToAngle : Action
    {
        public CancelSnappingGeometryPointToAngle(IEditor editor) : base(editor, false) { }

        public override string Id { get; } = "CancelSnappingGeometryPointToAngle";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed,
                    MouseButtonState.Released, MouseButton.Right, 1, new[] { Key.LeftCtrl, Key.LeftAlt }, ModifierKeyState.Two);

                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed,
                    MouseButtonState.Released, MouseButton.Right, 1, new[] { Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.SnapGeometryPointToAngle snap))
                return;

            // The parent visual is cast to EntityVisual, so any other visual type throws
            // InvalidCastException here.
            var visual = (EntityVisual)snap.GeometryPoint.ParentVisual;
            Entity entity = visual.Entity;
            
            // Path and perimeter visuals are looked up by entity. An entity with no entry in
            // either dictionary skips that step.
            if (PathVisuals.TryGetValue(entity, out var pathVisuals))
                pathVisuals.ForEach(p => p.Value.RenderDescriptions.ForEach(d => d.IsVisible = true));
            if (PerimeterVisuals.TryGetValue(entity, out var perimeterVisuals))
                perimeterVisuals.ForEach(p => p.Value.RenderDescriptions.ForEach(d => d.IsVisible = true));

            visual.DynamicEntities.Values.SelectMany(l => l).ForEach(d => d.IsVisible = true);
            visual.NotchPoints.ForEach(p => p.IsVisible = true);

            snap.GeometryPoint.RestorePosition();
            // Unlike the shared geometry-point cancel, no view-space displacement is added here.
            // The translation method receives the restored position itself.
            snap.GeometryPoint.TranslationMethod?.Invoke(snap.GeometryPoint, snap.GeometryPoint.Position.ToVector2());
            Canvas.RemoveFlaggedRenderDescriptions(visual.GetRenderDescriptionsWithAdditional(), RenderDescriptionFlags.NormalRenderInBitmapRendering);

            //Revert geometry render descriptions back to their pervious render methods.
            foreach (RenderDescription description in visual.EntityRenderDescriptions)
            {
                var element = description.Element;
                if (element != null)
                {
                    // Only GeometryElement is handled. The continue moves on to the next
                    // description, so a null element or any other element type, bitmaps included,
                    // throws NotSupportedException.
                    switch (element)
                    {
                        case GeometryElement geometryElement:
                            geometryElement.MutateGeometryFunction = null;
                            continue;
                    }
                }
                throw new System.NotSupportedException($"A render element type needs implementing!");
            }

            SnapController.Disable(true);
            Canvas.RemoveRenderDescriptions(snap.SnapPoints.SelectMany(p => p.RenderDescriptions), true);
            
            // This cancel passes true where the other cancel actions pass false. The cursor is set
            // only after the state has changed.
            CurrentState = new OperationCanceled(isNotCancelingWithLeftMouseDown: true);
            SetCursor(snap.GeometryPoint.Cursor);
        }
    }
}
