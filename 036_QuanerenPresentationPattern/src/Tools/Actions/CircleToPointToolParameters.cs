/*
 * An immutable set of options for a tool that converts between circles and points: the layers for
 * each kind, which kinds to convert, optional radius overrides for each, and a rotation for the
 * points. The public constructor builds a set with no target entity. WithEntity makes a new set
 * that differs only in its Entity, so one configured set can be reused for each entity being
 * processed.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class CircleToPointToolParameters
    {
        /// <summary>
        /// Each value is stored as given, with no range checks. Entity stays null, because only the
        /// private constructor assigns it. A radius is kept even when its override flag is false.
        /// </summary>
        public CircleToPointToolParameters(
            Layer circleLayer,
            Layer pointLayer,
            bool isConvertingCircles,
            bool isConvertingPoints,
            bool overrideCircleRadius,
            double circleRadius,
            bool overridePointRadius,
            double pointRadius,
            double pointRotation)
        {
            CircleLayer = circleLayer;
            PointLayer = pointLayer;

            IsConvertingCircles = isConvertingCircles;
            IsConvertingPoints = isConvertingPoints;

            OverrideCircleRadius = overrideCircleRadius;
            CircleRadius = circleRadius;

            OverridePointRadius = overridePointRadius;
            PointRadius = pointRadius;

            PointRotation = pointRotation;
        }

        /// <summary>
        /// Chains to the public constructor for the shared values and then sets Entity, so the two
        /// constructors cannot drift apart on the other properties.
        /// </summary>
        private CircleToPointToolParameters(
            Entity entity,
            Layer circleLayer,
            Layer pointLayer,
            bool isConvertingCircles,
            bool isConvertingPoints,
            bool overrideCircleRadius,
            double circleRadius,
            bool overridePointRadius,
            double pointRadius,
            double pointRotation) 
            : this(
                circleLayer,
                pointLayer,
                isConvertingCircles,
                isConvertingPoints,
                overrideCircleRadius,
                circleRadius,
                overridePointRadius,
                pointRadius,
                pointRotation)
        {
            Entity = entity;
        }


        /// <summary>
        /// Builds a new instance and leaves this one unchanged, since every property is get-only.
        /// For example, p.WithEntity(e) has Entity e and the same layers, flags, radii and rotation
        /// as p, while p.Entity is still null.
        /// </summary>
        public CircleToPointToolParameters WithEntity(Entity? entity)
        {
            return new CircleToPointToolParameters(
                entity,
                CircleLayer,
                PointLayer,
                IsConvertingCircles,
                IsConvertingPoints,
                OverrideCircleRadius,
                CircleRadius,
                OverridePointRadius,
                PointRadius,
                PointRotation);
        }


        /// <summary>
        /// Null for instances made through the public constructor. It is set only through
        /// WithEntity.
        /// </summary>
        public Entity? Entity { get; }

        public Layer CircleLayer { get; }
        public Layer PointLayer { get; }

        public bool IsConvertingCircles { get; }
        public bool IsConvertingPoints { get; }

        public bool OverrideCircleRadius { get; }
        public double CircleRadius { get; }

        public bool OverridePointRadius { get; }
        public double PointRadius { get; }

        public double PointRotation { get; }
    }
}
