/*
 * Immutable element for a point on a pattern's perimeter or internal entity, carrying a corner
 * flag and an internal flag. The corner flag sets its ElementType and how PerimeterPointVisual
 * draws it.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;
using System;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Points
{
    public sealed class PerimeterPointElement : PerimeterElement
    {
        /// <summary>
        /// Used by PerimeterPointVisual as the radius of the circle for non-corner points. Corner
        /// squares use the matching half-size of 3.
        /// </summary>
        public const float Radius = 3;

        public PerimeterPointElement(

            Guid parentPatternId,
            Guid parentEntityId,
            Point2d location,
            bool isCorner,
            bool isInternal,
            Guid? id = default) : base(parentPatternId,
                parentEntityId, location, id)
        {
            IsCornerElement = isCorner;
            IsInternal = isInternal;
        }

        public override bool CanHaveMultipleInstances => true;

        public override bool CanBeRemoved => true;

        /// <summary>
        /// Only the corner flag is considered here, so an internal corner point is still a
        /// CornerPerimeterPoint.
        /// </summary>
        public override ElementType ElementType => IsCornerElement ? ElementType.CornerPerimeterPoint : ElementType.InteriorPerimeterPoint;

        public bool IsInternal { get; }
        public bool IsCornerElement { get; }

        public override Element With(Point2d location) =>
            With(location, default);

        /// <summary>
        /// IsInternal, the parent ids and Id are always kept; only the location and corner flag can
        /// change.
        /// </summary>
        public CadShotElement With(

            Point2d? location = default,
            bool? isCorner = default) =>
            new PerimeterPointElement(
                ParentPatternId,
                ParentEntityId,
                location ?? Location,
                isCorner ?? IsCornerElement,
                IsInternal,
                Id);
    }
}
