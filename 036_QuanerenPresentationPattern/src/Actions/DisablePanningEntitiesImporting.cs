/*
 * Ends panning during an import in two steps. Execute swaps PanEntitiesImporting for an
 * EndPanningImportingEntities state that carries the drag state, subscribes to the canvas bitmap
 * update event and stops panning. When the canvas reports its bitmap descriptions, the handler
 * unsubscribes and gives the newest bitmap to the drag state at that state's opacity. It then
 * restores the drag state and runs DragEntitiesImporting.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Quaneren.Presentation.Pattern.States;

    /// <summary>
    /// Space release or middle mouse-up ends panning during an import, then returns to dragging the
    /// imported shapes.
    /// </summary>
    public sealed class DisablePanningEntitiesImporting : Action
    {
        public DisablePanningEntitiesImporting(IEditor editor) : base(editor) { }

        public override string Id => nameof(DisablePanningEntitiesImporting);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(this.Id, System.Windows.Input.Key.Space, KeyState.Up, false);
                yield return new MouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Middle);
            }
        }

        /// <summary>
        /// Events that arrive outside the EndPanningImportingEntities state are ignored and leave
        /// the subscription in place. Last() throws when the collection is empty, so at least one
        /// description is expected.
        /// </summary>
        private void Canvas_BitmapDescriptionReferencesUpdated(object sender, ReadOnlyCollection<BitmapDescription> bitmapDescriptions)
        {
            if (!(this.CurrentState is EndPanningImportingEntities state))
                return;

            // Removing the handler through a new delegate instance works because delegates compare
            // equal by target and method; this makes the handler run once per Execute.
            Canvas.BitmapDescriptionReferencesUpdated -= new System.EventHandler<ReadOnlyCollection<BitmapDescription>>(this.Canvas_BitmapDescriptionReferencesUpdated);

            state.DragState.BitmapDescription = bitmapDescriptions.Last();
            // The new bitmap description gets the drag state's opacity, so the shapes being
            // dragged look the same as before panning.
            state.DragState.BitmapDescription.Opacity = state.DragState.Opacity;
            this.CurrentState = state.DragState;
            this.Run<DragEntitiesImporting>();
        }

        public override void Execute(ProfileData data)
        {
            if (!(this.CurrentState is States.PanEntitiesImporting state))
                return;

            this.CurrentState = new EndPanningImportingEntities(state.DragState);
            // The subscription is made before Pan(false), so an update raised during that call
            // still reaches the handler.
            Canvas.BitmapDescriptionReferencesUpdated += this.Canvas_BitmapDescriptionReferencesUpdated;
            Canvas.Pan(false);
        }
    }
}
