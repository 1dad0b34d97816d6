/*
 * Drags the selected visuals freely across the canvas. Mutate runs on mouse move while a button is
 * pressed. On the first move it hit-tests for geometry handles under the tracked position; if it
 * finds any, it passes them to the shared handle instance and stops there, so a handle drag takes
 * over. Otherwise it removes the selected paths, and each move shifts the canvas by the drag
 * handler's free vector. Commit finishes through the base class and then resets the shared drag
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public class FreeMove : CommitableDisplacement
    {
        private readonly VisualInstance _visualInstance;
        private readonly HandleInstance _handleInstance;
        /// <summary>
        /// Holds the static VisualDragHandler.DragHandler, the same instance VectorMove uses, so
        /// drag state carries across behaviors until Reset.
        /// </summary>
        private readonly VisualDragHandler _dragHandler;

        public FreeMove(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance)
            : base(host, visualInstance, handleInstance)
        {
            if (visualInstance == null || handleInstance == null)
                throw new NullReferenceException("A required dependency was null.");

            _visualInstance = visualInstance;
            _handleInstance = handleInstance;
            _dragHandler = VisualDragHandler.DragHandler;
        }

        public override void Mutate(ProfileData data)
        {
            if (!_visualInstance.CanMutate)
                return;

            // A picked handle that is not a snapping handle belongs to another behavior, so the
            // move is skipped. A null handle or a snapping handle lets the drag go on.
            if (_handleInstance.Handle != null && !SnappingHandle.Is(_handleInstance.Handle))
                return;

            // This runs only before the base class reports a drag in progress, so hit-testing and
            // path removal happen once per drag.
            if (!IsMutating)
            {
                List<EntityVisual> visuals = new List<EntityVisual>();
                Host.HitTestVisual(visuals);
                List<GeometryHandle> handles = Host.HitTestGeometryHandles(Host.TrackedPosition, visuals).ToList();
                if (handles.Count > 0)
                {
                    // Handles under the cursor win over moving the whole visual. The first
                    // handle's visual becomes current, all hits are stored, and this event ends
                    // without translating.
                    _visualInstance.Visual = handles[0].Visual;
                    _handleInstance.SetHandles(handles);
                    return;
                }

                // With no handle hit, the selected interactable paths are removed before the
                // canvas translation starts.
                foreach (EntityVisual visual in Host.Visuals.SelectedInteractable)
                    Host.RemovePath(visual);
            }

            MutateWithDisplacement(
                data,
                delegate(Point p, Vector v)
                {
                    // MutateWithDisplacement supplies p and v, and the drag handler turns them
                    // into the vector the canvas is shifted by.
                    Vector d = _dragHandler.FreeVector(Host, p, v);
                    Host.CanvasManager.Translate(d);
                });
        }

        public override void Commit(ProfileData data)
        {
            base.Commit(data);
            // Resetting after the base commit means the next drag, here or in VectorMove, starts
            // from fresh drag state.
            _dragHandler.Reset();
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            // Only MutateId yields a profile, a mouse move with the Pressed/Released button
            // states; any other id yields nothing.
            if (id == MutateId)
                yield return new MouseProfile(MutateId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
        }
    }
}
