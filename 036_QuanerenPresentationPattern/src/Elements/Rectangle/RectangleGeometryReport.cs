namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    using System.Collections.Generic;
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Pattern.Properties;

    /// <summary>
    /// Describes a undoable operation for the geometry of a rectangle element.
    /// </summary>
    public class RectangleGeometryReport : OperationReport
    {
        /// <summary>
        /// Creates a new instance of the <see cref="RectangleGeometryReport"/> class.
        /// </summary>
        /// <param name="oldEntity">The entity before changes occurred.</param>
        /// <param name="newEntity">The entity after changes occurred.</param>
        public RectangleGeometryReport(RectangleEntity oldEntity, RectangleEntity newEntity)
            : base(null, null)
        {
            // Single-entity details list the old and new state one after the other, each value
            // formatted to three decimals. For example, a width of 1.23456 shows as 1.235.
            this.Details =
                $"{oldEntity.PersistentId}:\n" +
                $"{nameof(ContinuousEntity.Start)}: {oldEntity.Start:F3}\n" +
                $"{nameof(RectangleEntity.Width)}: {oldEntity.Width:F3}\n" +
                $"{nameof(RectangleEntity.Height)}: {oldEntity.Height:F3}\n" +
                $"{nameof(RectangleEntity.Rotation)}: {oldEntity.Rotation:F3}\n\n" +
                $"{newEntity.PersistentId}:\n" +
                $"{nameof(ContinuousEntity.Start)}: {newEntity.Start:F3}\n" +
                $"{nameof(RectangleEntity.Width)}: {newEntity.Width:F3}\n" +
                $"{nameof(RectangleEntity.Height)}: {newEntity.Height:F3}\n" +
                $"{nameof(RectangleEntity.Rotation)}: {newEntity.Rotation:F3}";
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RectangleGeometryReport"/> class.
        /// </summary>
        /// <param name="oldEntities">The enities before changes occurred.</param>
        /// <param name="newEntities">The entities after changes occurred.</param>
        public RectangleGeometryReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
            : base(null, null)
        {
            // With several entities only the identities are listed, not their geometry values.
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(
                header: string.Empty,
                oldEntities: oldEntities,
                newEntities: newEntities);
        }

        /// <summary>
        /// Gets the title of the operation.
        /// </summary>
        public override string Title => Resources.ChangeRectangleGeometryUndoTitle;

        /// <summary>
        /// Gets a description of the operation.
        /// </summary>
        public override string Description => Resources.ChangeRectangleGeometryUndoDescription;

        /// <summary>
        /// Gets the name of the image that provides an icon for the operation.
        /// </summary>
        /// <returns>The name of the corresponding image.</returns>
        public override string ImageName => "Rectangle";

        /// <summary>
        /// Gets the details of the operation.
        /// </summary>
        public override string Details { get; }
    }
}
