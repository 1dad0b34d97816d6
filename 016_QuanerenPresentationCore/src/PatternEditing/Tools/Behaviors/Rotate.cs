/*
 * Rotates the selection by dragging sideways with an Alt key held. Alt plus mouse down collects
 * the geometry handles under the pointer into the shared HandleInstance. Alt plus mouse move then
 * rotates about the picked handle's point, or about the centre of the selected entities' bounds
 * when no handle was picked. Each horizontal step becomes an angle change, applied to the canvas
 * and summed in Angle. The Mutate override does nothing, so rotation runs only through the
 * FreeRotate action.
 */
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ModifierKeyState = Quaneren.Presentation.Core.Inputs.Profiles.Keyboard.ModifierKeyState;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public class Rotate : CommitableRotation
    {
        public static readonly string SelectHandleId = "SelectHandleId";
        public static readonly string FreeRotateId = "FreeRotate";

        private readonly HandleInstance _handleInstance;
        private readonly Func<bool> _canRotate;

        public Rotate(IToolHost host, HandleInstance handleInstance, Func<bool> canRotate) : base(host, handleInstance)
        {
            _handleInstance = handleInstance;
            // The rotate permission check is required; a null delegate throws at construction.
            _canRotate = canRotate ?? throw new NullReferenceException("A required dependency was null.");
        }

        public override void Mutate(ProfileData data)
        {
        }

        private void SetGeometryHandles(IEnumerable<GeometryHandle> handles)
        {
            // With no handle instance, picked handles are dropped and rotation always uses the
            // bounds centre.
            _handleInstance?.SetHandles(handles);
        }

        private void SelectHandle(ProfileData data)
        {
            var visuals = new List<EntityVisual>();
            // The visuals gathered by HitTestVisual are passed to the handle hit test at the
            // tracked position.
            Host.HitTestVisual(visuals);
            SetGeometryHandles(Host.HitTestGeometryHandles(Host.TrackedPosition, visuals));
        }

        private void FreeRotate(ProfileData data)
        {
            if (!_canRotate())
            {
                return;
            }
            if (!Host.Visuals.SelectedInteractable.Any())
            {
                return;
            }
            var trackedPosition = Host.TrackedPosition;
            var strictDelta = Host.GetDragDelta(trackedPosition, false);
            // Steps shorter than 0.0001 are ignored, so a pointer that has not moved changes
            // nothing.
            if (strictDelta.Length < 0.0001)
            {
                return;
            }
            if (!IsMutating)
            {
                // A drag starts only once the pointer is StickyTolerance away from the click;
                // until then no state changes.
                if ((trackedPosition - Host.ClickedPoint).Length < Host.StickyTolerance)
                {
                    return;
                }
                IsMutating = true;
                // On the first step the delta spans from the click point. The pattern manager is
                // waited on and the canvas transform reset before the centre is chosen.
                strictDelta = Host.GetDragDelta(Host.ClickedPoint, trackedPosition, false);
                Host.PatternManager.Wait();
                Host.CanvasManager.ResetTransform();
                if (_handleInstance?.Handle != null)
                {
                    Center = _handleInstance.Handle.Point;
                    // A notch handle keeps its visual's path; for other handles that path is
                    // removed.
                    if (!(_handleInstance.Handle is NotchHandle))
                    {
                        Host.RemovePath(_handleInstance.Handle.Visual);
                    }
                }
                else
                {
                    // With no picked handle, the centre is the middle of the combined bounds of
                    // all selected entities, and each of their paths is removed.
                    Center = new RectangularBounds(Host.Visuals.SelectedInteractable.Select(v => v.Entity)).Center;
                    foreach (var v in Host.Visuals.SelectedInteractable)
                    {
                        Host.RemovePath(v);
                    }
                }
            }
            // Only the horizontal part of the move counts, divided by 1.3. Example: a move of 13
            // to the right gives a step of 10, and 13 to the left gives -10.
            var realDelta = strictDelta.X/1.3;

            foreach (var v in Host.Visuals.SelectedInteractable.ToArray())
            {
                // Each selected path gets a fresh identity MatrixTransform before the canvas
                // rotates.
                v.Path.RenderTransform = new MatrixTransform();
            }

            Host.CanvasManager.Rotate(realDelta, Center);
            // Angle sums every step since the drag began; for example, steps of 10 and -4 leave 6.
            Angle += realDelta;
        }

        public override System.Action<ProfileData> GetAction(string id)
        {
            if (id == SelectHandleId) return SelectHandle;
            if (id == FreeRotateId) return FreeRotate;
            return base.GetAction(id);
        }

        public override IEnumerable<string> ActionIds { get {
                yield return SelectHandleId;
                yield return FreeRotateId;
            } }

        /// <summary>
        /// SelectHandleId fires on mouse down and FreeRotateId on mouse move. Both take Left or
        /// Right Alt as the modifier.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == SelectHandleId)
            {
                yield return new ModifierMouseProfile(SelectHandleId, MouseEvent.MouseDown,
                    MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
            if (id == FreeRotateId)
            {
                yield return new ModifierMouseProfile(FreeRotateId, MouseEvent.MouseMove, MouseButtonState.Pressed,
                    MouseButtonState.Released, new [] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
        }
    }
}
