/*
 * Immutable presentation element for one notch on a perimeter entity. It pairs the core Notch
 * model with the parent pattern id, parent entity id and location it inherits from
 * PerimeterElement. Changes are made by building copies through With instead of mutating.
 */
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;
using System;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Notches
{
    public sealed class NotchElement : PerimeterElement
    {
        public const float HandleSize = 6f;

        public NotchElement(
            Guid parentPatternId,
            Guid parentEntityId,
            Notch notch,
            Point2d location,
            Guid? id = default) : base(parentPatternId, parentEntityId, location, id)
        {
            Notch = notch;
        }

        public Notch Notch { get; }

        public override ElementType ElementType => ElementType.Notch;

        public override bool CanHaveMultipleInstances => true;

        public override bool CanBeRemoved => true;

        /// <summary>
        /// Moving a notch keeps its Notch model and only relocates it.
        /// </summary>
        public override Element With(Point2d location) =>
            With(location, default);

        /// <summary>
        /// A null argument keeps the current value, and ParentPatternId, ParentEntityId and Id are
        /// always carried over, so the copy has the same identity as this element.
        /// </summary>
        public NotchElement With(

            Point2d? location = default,
            Notch notch = default) =>
            new NotchElement(
                ParentPatternId,
                ParentEntityId,
                notch ?? Notch,
                location ?? Location,
                Id);
    }
}
