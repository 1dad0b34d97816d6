/*
 * Switches an ongoing drag of geometry points in scaling mode into a scaling drag constrained
 * along an axis when either Shift key goes down, and redraws the axis guide whenever the view
 * changes. Execute acts only when the current state is DragGeometryPointsWithScaling. It enables
 * snapping on those points, wraps the state in a DragGeometryPointsAlongAxisWithScaling state that
 * holds a cross guide at the first point and a cancel callback, and then runs the
 * DragGeometryPointsAlongAxisWithScaling action. The constructor subscribes to the viewer's
 * ViewChanged event and Cleanup unsubscribes, so the handler stays attached only while the action
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;


namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviour and commands for the dragging of geometry points along an axis normal with
    /// scaling mode.
    /// </summary>
    public sealed class BeginDraggingGeometryPointsAlongAxisWithScaling : Action {

        #region Constructors

        /// <summary>
        /// The handler is attached when the action is built, so Cleanup has to run to detach it;
        /// otherwise the viewer keeps a reference to this action.
        /// </summary>
        public BeginDraggingGeometryPointsAlongAxisWithScaling(IEditor editor) : base(editor, registerLoaded: false) {
            ((IPatternEditor)Editor).Canvas.Viewer.ViewChanged += Viewer_ViewChanged;
        }
        #endregion


        #region Resources

        public override void Cleanup() {
            ((IPatternEditor)Editor).Canvas.Viewer.ViewChanged -= Viewer_ViewChanged;
            base.Cleanup();
        }
        #endregion


        #region Properties
        public override string Id => nameof(BeginDraggingGeometryPointsAlongAxisWithScaling);

        public override IEnumerable<Profile> Profiles {
            get {
                // Either Shift key triggers Execute; the current-state check decides whether
                // anything happens.
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Down, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Down, false);
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Called when the operation for dragging along an axis with scaling is to be cancelled.
        /// </summary>
        private void CancelOperation() {
            // Runs the scaling cancel action and then FinalizeOperation, in that order; Execute
            // hands this method to the new state as its cancel callback.
            this.Run<CancelDraggingGeometryPointsAlongAxisWithScaling>();
            this.Run<FinalizeOperation>();
        }
        #endregion


        #region Command Methods
        /// <summary>
        /// Enables snapping and switches into the dragging of geometry points along a
        /// normal axis with scaling.
        /// </summary>
        /// <param name="data">The profile state data associated with the current executed command.</param>
        public override void Execute(ProfileData data) {
            // Only the scaling drag state can be upgraded here; a plain DragGeometryPoints state
            // is handled by BeginDraggingGeometryPointsAlongAxis.
            if (!(CurrentState is States.DragGeometryPointsWithScaling earlierState)) return;

            // Shift and Ctrl are both allowed modifiers, since this mode combines the axis key
            // with scaling; the plain axis variant allows Shift only.
            SnapController.Enable(new InteractivePointMode(earlierState.GeometryPoints, updateInteractivePoints: false, allowedModifierKeys: ModifierFlags.Shift | ModifierFlags.Ctrl));
            // The earlier scaling state is wrapped, and the view handler reaches its points again
            // through PreviousState; First throws if there are no geometry points.
            CurrentState = new States.DragGeometryPointsAlongAxisWithScaling(earlierState, 
                                                                      AddCrossGuide(earlierState.GeometryPoints.First().Position), 
                                                                      CancelOperation);
            // The drag action runs after CurrentState is replaced, so it works on the new
            // along-axis scaling state.
            this.Run<DragGeometryPointsAlongAxisWithScaling>();
        }

        private void Viewer_ViewChanged(object sender, EventArgs e) {
            // View changes outside an axis-scaling drag need no guide, so they return at once.
            if (!(CurrentState is States.DragGeometryPointsAlongAxisWithScaling dragState)) return;

            // The rebuild is queued on the canvas, and the lambda keeps the drag state that was
            // current when the event fired.
            Canvas.QueueDispatch(() => {
                // The previous guide descriptions are removed and disposed first, so each view
                // change leaves exactly one guide.
                Canvas.RemoveRenderDescriptions(dragState.GuideRenderDescriptions, isDisposing: true);

                // The guide is re-anchored at the same first point and stored as a read-only list,
                // which the next view change then removes.
                dragState.GuideRenderDescriptions = AddCrossGuide(dragState.PreviousState.GeometryPoints.First().Position).ToList().AsReadOnly();
            });
        }
        #endregion
    }
}
