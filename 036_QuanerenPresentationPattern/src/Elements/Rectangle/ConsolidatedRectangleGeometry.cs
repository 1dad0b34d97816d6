/*
 * Presents a selection of rectangle entities as one set of editable string properties for start X,
 * start Y, width, height and rotation. Each getter hands the entity list and a selector to
 * ConsolidationHelper. Each setter hands it the editor, the entities, the value, a function that
 * builds the changed entity, and a factory that makes a RectangleGeometryReport from the old and
 * new entities. The entity list is fixed at construction and shared by every property.
 */
namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Mathematics;

    /// <summary>
    /// Provides support for the consilidated geometry properties of <see cref="RectangleEntity"/>s.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ConsolidatedRectangleGeometry : ConsolidatedElementGeometry
    {
        #region Construction

        public ConsolidatedRectangleGeometry(IEditor editor, IEnumerable<Entity> entities)
            : base(editor)
        {
            // A null argument gives null here, so the next line can throw. ToList enumerates at
            // once, so any element that is not a RectangleEntity makes Cast throw
            // InvalidCastException in the constructor. The list is a snapshot, so later changes to
            // the source sequence do not reach it.
            var entityList = entities?.Cast<RectangleEntity>().ToList().AsReadOnly();

            this.Entities = entityList ?? throw new System.ArgumentNullException(nameof(entities));
        }

        #endregion // Construction

        #region Properties

        /// <summary>
        /// The entities the consolidated view is managing.
        /// </summary>
        public ReadOnlyCollection<RectangleEntity> Entities { get; }

        /// <summary>
        /// Gets or sets X-coordinate of the start point.
        /// </summary>
        public string StartX
        {
            get => ConsolidationHelper.GetLength(this.Entities, e => e.A.X);
            // Only X is supplied and Y is null. The rebuild passes the new point twice, together
            // with the entity's current B.
            set => ConsolidationHelper.SetPoint(
                this.Editor,
                this.Entities,
                value,
                null,
                e => e.Start,
                (e, p) => (RectangleEntity)RectangleGeometryPointBuilder.BuildEntityWith(e, p, p, e.B),
                (o, n) => new RectangleGeometryReport(o, n));
        }

        /// <summary>
        /// Gets or sets Y-coordinate of the start point.
        /// </summary>
        public string StartY
        {
            get => ConsolidationHelper.GetLength(this.Entities, e => e.A.Y);
            // Mirror of StartX: the value goes in as Y and X is null.
            set => ConsolidationHelper.SetPoint(
                this.Editor,
                this.Entities,
                null,
                value,
                e => e.Start,
                (e, p) => (RectangleEntity)RectangleGeometryPointBuilder.BuildEntityWith(e, p, p, e.B),
                (o, n) => new RectangleGeometryReport(o, n));
        }

        /// <summary>
        /// Gets or sets the <see cref="RectangleEntity.Width"/> property.
        /// </summary>
        public string Width
        {
            get => ConsolidationHelper.GetLength(this.Entities, e => e.Width);
            // The minimum function discards its argument, so every entity gets the same floor. The
            // accepted length is wrapped in PositiveDouble before With replaces only the width.
            set => ConsolidationHelper.SetLength(
                this.Editor,
                this.Entities,
                value,
                _ => 0.0195, // minimum Width == 0.0195
                null,
                IsEqual,
                e => e.Width,
                (e, l) => e.With(width: new PositiveDouble(l)),
                (o, n) => new RectangleGeometryReport(o, n));
        }

        /// <summary>
        /// Gets or sets the <see cref="RectangleEntity.Height"/> property.
        /// </summary>
        public string Height
        {
            get => ConsolidationHelper.GetLength(this.Entities, e => e.Height);
            // Same path as Width, but only the height is replaced.
            set => ConsolidationHelper.SetLength(
                this.Editor,
                this.Entities,
                value,
                _ => 0.0195, // minimum Height == 0.0195
                null,
                IsEqual,
                e => e.Height,
                (e, l) => e.With(height: new PositiveDouble(l)),
                (o, n) => new RectangleGeometryReport(o, n));
        }

        /// <summary>
        /// Gets or sets the <see cref="RectangleEntity.Rotation"/> property.
        /// </summary>
        public string Rotation
        {
            get => ConsolidationHelper.GetAngle(
                this.Entities,
                e => e.Rotation);

            // No minimum is passed, unlike the length setters; the angle goes straight into With
            // as the new rotation.
            set => ConsolidationHelper.SetAngle(
                this.Editor,
                this.Entities,
                value,
                IsEqual,
                e => e.Rotation,
                (e, r) => e.With(rotation: r),
                (o, n) => new RectangleGeometryReport(o, n));
        }

        #endregion // Properties
    }
}
