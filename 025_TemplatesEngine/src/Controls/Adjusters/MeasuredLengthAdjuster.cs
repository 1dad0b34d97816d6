/*
 * A control that only measures and never changes geometry: it gives the engine a box to draw or
 * hit-test and refuses any request to apply an adjustment. GetBounds first looks for a pattern
 * entity whose PersistentId equals ElementId and falls back to an enhancer connected at that id,
 * so the same adjuster can mark either an entity or a template point.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using JetBrains.Annotations;
using Templates.Engine.Controls.Enhancers;

namespace Templates.Engine.Controls.Adjusters
{
    /// <summary>
    /// a measured length
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class MeasuredLengthAdjuster : Adjuster
    {
        /// <summary>
        /// a constant value used to determine the point radius width/height
        /// </summary>
        public const float PointRadius = 15;

        /// <summary>
        /// Passes a fixed value of 0 to the base, since this adjuster never reads a variable value.
        /// </summary>
        [UsedImplicitly]
        public MeasuredLengthAdjuster(Guid elementId, [NotNull] string variableName)
            : base(elementId, AdjusterPlacement.Primary, variableName, 0)
        {
        }

        public override Control With(
            string variableName = default,
            double? value = default)
        {
            // Any value argument is dropped, because the copy is always built with the base value
            // 0.
            return new MeasuredLengthAdjuster(ElementId, variableName ?? VariableName);
        }

        public override Adjuster With(
            Guid? elementId = default,
            AdjusterPlacement? placement = default,
            string variableName = default,
            double? value = default)
        {
            return new MeasuredLengthAdjuster(elementId ?? ElementId, variableName ?? VariableName);
        }

        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            var entity = pattern.Entities.FirstOrDefault(e => e.PersistentId == ElementId);
            if (entity != null)
                return CheckBounds(entity.GetBounds());
            // No entity matched, so the id is tried as an enhancer connecting point, which is also
            // the key into TemplatePoints.
            var enhancer = pattern.Controls.Enhancers.FirstOrDefault(e => e.ConnectingPointId == ElementId);
            if (enhancer != null)
            {
                var point = pattern.TemplatePoints[enhancer.ConnectingPointId];
                // A square 2 * PointRadius = 30 units wide centred on the point, e.g. a point at
                // (100, 40) gives the corners (85, 25) and (115, 55).
                var p1 = new Point2d(point.X - PointRadius, point.Y - PointRadius);
                var p2 = new Point2d(point.X + PointRadius, point.Y + PointRadius);
                return new RectangularBounds(p1, p2);
            }
            throw new ArgumentException("Measured Length Adjuster's targetted entity must exist in the pattern.");
        }
        internal override ContinuousEntity ApplyAdjustment(ContinuousEntity entity, AdjusterHelper helper,
            EntityCollection entities)
        {
            // Calling this is always an error for this type, so the adjustment pipeline must not
            // route measured-length adjusters here.
            throw new InvalidOperationException("Measured length adjusters should not apply adjustments at all.  They only serve to measure lengths.");
        }
        /// <summary>
        /// returns the type of control
        /// </summary>
        public override ControlPositionerType ControlType => ControlPositionerType.Measure;

        /// <summary>
        /// indicates whether this control uses a variable
        /// </summary>
        public override bool UsesVariable => false;
    }
}
