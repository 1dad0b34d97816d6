/*
 * Base for rotation behaviors that accumulate an angle while the user drags and apply it on
 * commit. Subclasses raise Angle through its protected setter. Commit frees the view's cursor,
 * mouse capture and locked profiles and resets the canvas transform. If the angle is not
 * negligible, it then replaces every selected interactable entity, inside one undo recording, with
 * a copy rotated about its own bounding-box centre. Reset returns Angle to zero and clears
 * IsMutating, so the next drag starts over.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Media;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Mathematics;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.PatternEditing.DataSources;

    /// <summary>
    ///     A mutable which allows for free-form rotation of entities relative to the mouse,
    ///     with a commit action.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class CommitableRelativeRotation : Mutable, ICommitable
    {
        #region Constructor(s)

        protected CommitableRelativeRotation(IToolHost host)
            : base(host)
        {
        }

        #endregion

        #region Utility

        private static Entity MakeEntity(object state)
        {
            var rotate = (RotateSource)state;
            var modifiedEntity = rotate.Visual.Entity.Clone();
            RectangularBounds bounds = modifiedEntity.GetBounds();

            // Translating, rotating and translating back rotates about the bounds centre: with
            // centre (10, 5), that point maps to (0, 0), stays there under the rotation, and
            // returns to (10, 5).
            var transform = new Transform2d();
            transform.Translate(-bounds.Center);
            transform.Rotate(rotate.Angle);
            transform.Translate(bounds.Center);

            // Rectangles keep their type. Their poly form is rotated, and a new RectangleEntity is
            // rebuilt from the first rotated corner, the original width and height, and the
            // direction of the first edge as its angle.
            var asRect = rotate.Visual.Entity as RectangleEntity;

            if (asRect != null)
            {
                // Convert to a poly for better exactitude.
                PolyEntity asPoly = (PolyEntity)asRect.AsPoly.Clone();
                asPoly.Transform(transform);

                Poly2d poly = asPoly.Geometry;

                return new RectangleEntity(
                    asRect.Layer,
                    asRect.SecondaryLayers,
                    asRect.Seam,
                    asRect.DynamicEntities,
                    poly[0],
                    asRect.Width,
                    asRect.Height,
                    (poly[1] - poly[0]).Angle.ConstrainAngle(true),
                    asRect.Direction);
            }

            // Transform anything else
            modifiedEntity.Transform(transform);

            return modifiedEntity;
        }

        #endregion

        #region Implementation of ICommitable

        public void Commit(ProfileData data)
        {
            Host.SetViewCursor(String.Empty);
            Host.ReleaseMouseOnView();
            Host.ClearLockedProfiles();

            Host.CanvasManager.ResetTransform();

            // Exit early if there is no rotation.
            if (Math.Abs(this._angle) < 0.001)
            {
                Host.RebuildPaths();

                return;
            }

            // Sources are collected into an array before recording, so the loop walks a fixed list
            // while Replace changes the pattern.
            RotateSource[] sources =
                Host.Visuals.SelectedInteractable.Select(v => new RotateSource(v, Point2d.Zero, this._angle))
                    .ToArray();

            Host.UndoRedo.Record();

            // Apply transforms
            foreach (RotateSource source in sources)
            {
                Host.PatternManager.Replace(
                    source.Visual.Entity,
                    source,
                    MakeEntity,
                    this.AddToHost);
            }

            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.RotatedElementsUndoHeader);

            Host.RebuildPaths();

            // Reset
            Reset();
        }

        #endregion

        public void Reset()
        {
            this.Angle = 0;
            this.IsMutating = false;
        }

        #region Properties

        public double Angle
        {
            get { return this._angle; }
            protected set { this._angle = value; }
        }

        #endregion

        #region Fields

        private double _angle;

        #endregion
    }
}
