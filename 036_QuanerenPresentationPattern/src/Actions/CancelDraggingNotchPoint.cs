/*
 * Aborts dragging a notch point when the current state is DragNotchPoint. Execute clears the
 * point's primitive render descriptions and makes the dynamic entities tied to its notch visible
 * again. It then translates the notch rectangle by the point's Position, ends bitmap rendering and
 * sets an OperationCanceled state. Unlike the geometry-point cancels, it derives directly from
 * Action and passes false to the base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelDraggingNotchPoint : Action
    {
        public CancelDraggingNotchPoint(IEditor editor) : base(editor, false)
        {
        }

        public override string Id => "CancelDraggingNotchPoint";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.DragNotchPoint state)) return;

            state.NotchPoint.CleanupPrimitiveRenderDescriptions();

            // First throws if no dynamic-entity key references the notch; only the first matching
            // group is made visible.
            state.NotchPoint.ParentVisual.DynamicEntities.First(p => p.Key.References(state.NotchPoint.Notch)).Value
                .ForEach(d => d.IsVisible = true);

            state.NotchPoint.RenderDescription.ElementAs<RectangleElement>(e =>
            {
                // Position is converted to a vector and applied scaled to the rectangle element.
                e.TranslateScaled(state.NotchPoint.Position.ToVector2());
            });

            // Bitmap rendering is ended before the state switches to OperationCanceled.
            Canvas.EndBitmapRendering();

            CurrentState = new OperationCanceled(false);
        }
    }
}
