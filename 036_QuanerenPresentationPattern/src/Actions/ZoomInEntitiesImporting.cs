/*
 * Zooms in on the mouse wheel while imported entities are being dragged. Execute wraps the drag
 * state in a zooming state, records the pointer, subscribes to the canvas bitmap-update event and
 * zooms about that point. The handler unsubscribes and puts the newest bitmap on the saved drag
 * state, translated by the recorded point and with its opacity. It then restores that state and
 * runs dragging again.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;
using SharpDX;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class ZoomInEntitiesImporting : Action
    {
        /// <summary>
        /// The pointer position at zoom time, shared between Execute and the handler. It is reset
        /// to zero once applied.
        /// </summary>
        private Vector2 _displacement;

        public ZoomInEntitiesImporting(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "ZoomInEntitiesImporting"; }
        }

        public override IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                yield return new MouseWheelProfile(Id, WheelDirection.Up);
            }
        }

        private void Canvas_BitmapDescriptionReferencesUpdated(object sender, ReadOnlyCollection<Core.Rendering.Elements.BitmapDescription> bitmapDescriptions)
        {
            // Updates that arrive outside the zooming state return here before unsubscribing,
            // leaving the handler attached.
            if (!(CurrentState is ZoomingEntitiesImporting state))
                return;

            // Unsubscribing first makes the handler run once for each zoom.
            Canvas.BitmapDescriptionReferencesUpdated -= Canvas_BitmapDescriptionReferencesUpdated;

            // The last description in the updated collection is taken as the freshly rendered
            // bitmap.
            state.PreviousState.BitmapDescription = bitmapDescriptions.Last();
            // For example, a pointer at (120, 80) translates the bitmap by (120, 80).
            state.PreviousState.BitmapDescription.Transform = Matrix3x2.Translation(_displacement);
            state.PreviousState.BitmapDescription.Opacity = state.PreviousState.Opacity;

            _displacement = Vector2.Zero;
            CurrentState = state.PreviousState;

            Run<DragEntitiesImporting>();
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            if (!(CurrentState is States.DragEntitiesImporting state))
                return;

            CurrentState = new ZoomingEntitiesImporting(state);

            _displacement = InputEventManager.TrackedPoint.ToVector2();
            Canvas.BitmapDescriptionReferencesUpdated += Canvas_BitmapDescriptionReferencesUpdated;
            // The subscription is made before zooming, so the update that the zoom produces is
            // caught.
            Canvas.Zoom(_displacement, ((IPatternEditor)Editor).Canvas.ZoomInFactor);
        }
    }
}
