using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Project.Features;
using Quaneren.Presentation.Project.States;
using SharpDX;

namespace Quaneren.Presentation.Project.Actions
{
    /// <summary>
    /// Performs a zoom in on the left state data used for importing patterns.
    /// </summary>
    public sealed class ZoomInWhileImporting : Action
    {
        #region Fields

        /// <summary>
        /// Translation applied to the re-rendered bitmap once the zoom completes; it is reset to
        /// zero after each use and nothing shown here sets it otherwise.
        /// </summary>
        private Vector2 _displacement;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="editor">The associated editor.</param>

        public ZoomInWhileImporting(IEditor editor)
            : base(editor)
        {
        }

        #endregion
        #region Members
        /// <summary>
        /// The action ID.
        /// </summary>

        public override string Id
        {
            get { return "ZoomInWhileImporting"; }
        }

        /// <summary>
        /// The input profiles of this action.
        /// </summary>

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new MouseWheelProfile(Id, WheelDirection.Up); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs once per zoom: the handler unsubscribes itself, takes the newest bitmap, restores
        /// the drag state and resumes dragging.
        /// </summary>
        private void Canvas_BitmapDescriptionReferencesUpdated(object sender,
            ReadOnlyCollection<BitmapDescription> bitmapDescriptions)
        {
            if (CurrentState is ZoomingPatternsImporting zpids)
            {
                // Unsubscribed first so later bitmap updates do not re-enter this handler after
                // the state is restored.
                Canvas.BitmapDescriptionReferencesUpdated -= Canvas_BitmapDescriptionReferencesUpdated;
                // The last description in the collection is taken as the freshly rendered import
                // preview.
                var bmd = zpids.PreviousState.BitmapDescription = bitmapDescriptions.Last();
                bmd.Transform = Matrix3x2.Translation(_displacement);
                // Opacity is carried over from the drag state so the preview keeps its look across
                // the zoom.
                bmd.Opacity = zpids.PreviousState.Opacity;
                _displacement = Vector2.Zero;
                CurrentState = zpids.PreviousState;
                this.Run<DragPatternsImporting>();
            }
        }

        /// <summary>
        /// Invoked by the Editor when all the inputs associated with this action
        /// are detected in the current editor state.
        /// </summary>
        /// <param name="data">The input data.</param>

        public override void Execute(ProfileData data)
        {
            // Only valid while dragging imported patterns; the wheel in the plain state is handled
            // by ZoomIn.
            if (!(CurrentState is States.DragPatternsImporting dpris)) return;
            // The intermediate state is set before subscribing and zooming so the handler
            // recognises the zoom it belongs to.
            CurrentState = new ZoomingPatternsImporting(dpris);
            Canvas.BitmapDescriptionReferencesUpdated += Canvas_BitmapDescriptionReferencesUpdated;
            // Zooms about the tracked mouse point so the spot under the cursor stays fixed.
            Canvas.ZoomIn(InputEventManager.TrackedPoint.ToVector2());
        }

        #endregion
    }
}
