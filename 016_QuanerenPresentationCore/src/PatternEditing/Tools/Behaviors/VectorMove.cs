/*
 * Constrained drag of the selected visuals, active on mouse move while either Shift key is held.
 * Mutate needs a current visual and no picked handle. On the first move it removes the paths of
 * the selected visuals, and each move shifts the canvas by the drag handler's constrained vector
 * for the current point. Commit finishes through the base class and then resets the drag handler,
 * the same static instance FreeMove uses.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public class VectorMove : CommitableDisplacement
    {
        private readonly VisualInstance _visualInstance;
        private readonly HandleInstance _handleInstance;
        private readonly VisualDragHandler _dragHandler;

        public VectorMove(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance)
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
            // Unlike FreeMove there is no hit-testing here: the visual must already be set, and a
            // picked handle ends the call.
            if (_visualInstance.Visual == null || _handleInstance.Handle != null)
                return;

            if (!IsMutating)
            {
                foreach (EntityVisual visual in Host.Visuals.SelectedInteractable)
                    Host.RemovePath(visual);
            }

            MutateWithDisplacement(
                data,
                delegate(Point p, Vector v)
                {
                    // ConstrainedVector gets the host and point only, and the canvas is translated
                    // by the vector it returns.
                    Vector d = _dragHandler.ConstrainedVector(Host, p);
                    Host.CanvasManager.Translate(d);
                });
        }

        public override void Commit(ProfileData data)
        {
            base.Commit(data);
            // The shared drag handler is reset after the base commit, so FreeMove and the next
            // drag start clean.
            _dragHandler.Reset();
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            // Shift modifier profile: a mouse move with the Pressed/Released button states while
            // either Shift key is held, using ModifierKeyState.One.
            if (id == MutateId)
                yield return new ModifierMouseProfile(MutateId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] {Key.LeftShift, Key.RightShift}, ModifierKeyState.One);
        }
    }
}
