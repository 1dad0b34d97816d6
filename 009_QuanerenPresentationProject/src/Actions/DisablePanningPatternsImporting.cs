/*
 * Ends panning during a pattern import and resumes the import drag afterwards. On a Space or
 * middle-button release in the PanPatternsImporting state, Execute moves to
 * EndPanningImportingPatterns carrying the saved drag state. It then subscribes to the canvas's
 * bitmap-description update and stops panning. When the update arrives in that state, the handler
 * detaches and hands the drag state the newest bitmap description at the drag's opacity. It then
 * restores the drag state and runs DragPatternsImporting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class DisablePanningPatternsImporting : Action
    {
        public DisablePanningPatternsImporting(IEditor editor)
            : base(editor)
        { }

        public override string Id => "DisablePanningPatternsImporting";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Space, KeyState.Up, false);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle);
            }
        }

        private void Canvas_BitmapDescriptionReferencesUpdated(object sender,
            ReadOnlyCollection<BitmapDescription> bitmapDescriptions)
        {
            // Updates arriving in any other state are ignored, and the subscription stays in
            // place.
            if (!(CurrentState is EndPanningImportingPatterns state))
            {
                return;
            }

            Canvas.BitmapDescriptionReferencesUpdated -= Canvas_BitmapDescriptionReferencesUpdated;

            // The last description in the updated collection is used for the dragged patterns; the
            // collection must be non-empty, since Last throws on an empty sequence.
            state.DragState.BitmapDescription = bitmapDescriptions.Last();
            state.DragState.BitmapDescription.Opacity = state.DragState.Opacity;

            // The drag state must be current again before DragPatternsImporting runs, so the order
            // of these two lines matters.
            CurrentState = state.DragState;
            Run<DragPatternsImporting>();
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.PanPatternsImporting state))
            {
                return;
            }

            // The subscription is made before Pan(false), so an update raised during that call is
            // still received.
            CurrentState = new EndPanningImportingPatterns(state.DragState);
            Canvas.BitmapDescriptionReferencesUpdated += Canvas_BitmapDescriptionReferencesUpdated;
            Canvas.Pan(false);
        }
    }
}
