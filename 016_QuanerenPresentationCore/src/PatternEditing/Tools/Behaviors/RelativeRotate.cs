/*
 * Previews a free rotation of the selected entities while the mouse is dragged with Shift and Alt
 * held on the same side, and leaves the change to the entities themselves to the inherited Commit.
 * FreeRotate turns horizontal drag distance into an angle and keeps the running total in Angle. It
 * rotates each selected visual's path and handle canvas about its bounding-box centre through a
 * render transform. Mutate does nothing, so all work happens in FreeRotate. The canRotate delegate
 * is checked on every move.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.VisualModel;

    /// <summary>
    /// A mutable which allows for free-form rotation of entities relative to the mouse,
    /// while displaying the entities
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class RelativeRotate : CommitableRelativeRotation
    {
        #region Constructors

        public RelativeRotate(IToolHost host, Func<Boolean> canRotate)
            : base(host)
        {
            // The delegate is required because FreeRotate calls it without a guard on each move.
            if (canRotate == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            this._canRotate = canRotate;
        }

        #endregion

        public override void Mutate(ProfileData data)
        {
        }

        private void FreeRotate(ProfileData data)
        {
            if (!this._canRotate())
            {
                return;
            }
            // Exit early when no entities are selected.
            if (this.Host.Visuals.SelectedInteractable.Any() == false)
            {
                return;
            }

            // Get drag delta
            Vector delta = Host.GetDragDelta(this.Host.TrackedPosition, false);

            // Avoid 0 mutations.
            if (delta.Length < 0.00001)
            {
                return;
            }

            // When not mutating, start a state change.
            if (this.IsMutating == false)
            {
                // Setting IsMutating here makes later moves skip this block until Reset clears it
                // after a commit.
                this.IsMutating = true;

                // Get the entire delta from the click point, since we didn't Mutate on the initial press
                delta = Host.GetDragDelta(this.Host.ClickedPoint, this.Host.TrackedPosition, false);

                // Remove paths
                foreach (EntityVisual visual in this.Host.Visuals.SelectedInteractable)
                {
                    Host.RemovePath(visual);
                }
            }

            // Calculate the angle to use based on the drag delta.
            const double sensitivity = 1.3;
            // Only the horizontal component counts, scaled down by 1.3: a 13-pixel move to the
            // right adds 10 and a move to the left subtracts. Matrix.RotateAt treats the value as
            // degrees.
            Double angle = (delta.X / sensitivity); // Get from pixel==1

            // Rotate visual
            foreach (EntityVisual visual in this.Host.Visuals.SelectedInteractable.ToArray())
            {
                // Visuals whose render transform is not a MatrixTransform get no preview for this
                // move.
                var matrix = visual.Path.RenderTransform as MatrixTransform;

                if (matrix != null)
                {

                    RectangularBounds bounds = visual.Entity.GetBounds();

                    // Extend existing
                    var newTransform = new MatrixTransform();
                    Matrix m = newTransform.Matrix;

                    m.RotateAt(Angle, bounds.Center.X, bounds.Center.Y);

                    newTransform.Matrix = m;

                    visual.Path.RenderTransform = newTransform;
                    // The path and the handle canvas share the same transform object, so the
                    // handles turn together with the shape.
                    visual.CanvasForHandles.RenderTransform = newTransform;
                }
            }

            // Angle is the value that Commit later applies to the entities.
            Angle += angle;
        }
        #region Overrides of Behavior

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == FreeRotateId)
            {
                return this.FreeRotate;
            }

            // Other ids are resolved by the base.
            return base.GetAction(id);
        }

        #endregion

        public override IEnumerable<string> ActionIds
        {
            get { yield return FreeRotateId; }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == FreeRotateId)
            {
                // There is one profile per side of the keyboard: left Shift with left Alt, or
                // right Shift with right Alt, both using ModifierKeyState.All.
                yield return
                    new ModifierMouseProfile(
                        FreeRotateId,
                        MouseEvent.MouseMove,
                        MouseButtonState.Pressed,
                        MouseButtonState.Released,
                        new[] {Key.LeftShift, Key.LeftAlt},
                        ModifierKeyState.All);

                yield return
                    new ModifierMouseProfile(
                        FreeRotateId,
                        MouseEvent.MouseMove,
                        MouseButtonState.Pressed,
                        MouseButtonState.Released,
                        new[] {Key.RightShift, Key.RightAlt},
                        ModifierKeyState.All);
            }
        }

        public static readonly string FreeRotateId = "FreeRotate";
        private readonly Func<Boolean> _canRotate;
    }
}
