using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Templates.Engine.Groups;

namespace Templates.Engine.Controls.Modifiers
{
    /// <summary>
    /// PolarArrayModifier class - generates a string of copies of the pattern groups along a rotational path
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public sealed class PolarArrayModifier : Modifier, IMultiVariableControl
    {
        /// <summary>
        /// Offset preventing overlapping of entities in polar arrays.
        /// </summary>
        public const double AngleOffset = 0.15707963267948966;

        /// <summary>
        /// Selects which child control MakeControl builds; each member maps to one positioner type.
        /// </summary>
        private enum ChildType
        {
            AngleToFill,

            Count
        }

        /// <summary>
        /// The DataMember names are the serialized keys, so renaming them breaks reading previously
        /// stored templates.
        /// </summary>
        [DataMember(Name = "AngleToFill")]
        private readonly ChildControl _angleToFillControl;
        [DataMember(Name = "Count")]
        private readonly ChildControl _countControl;
        [DataMember(Name = "InsertionPointId")]
        private readonly Guid _insertionPointId;
        [DataMember(Name = "RotationCenterPointId")]
        private readonly Guid _rotationCenterPointId;

        /// <summary>
        /// Our constructor accepts all the settings we'll need for an instance of the PolarArrayModifier
        /// </summary>
        /// <param name="insertionPointId">
        /// The reference template point the modifier will use to figure out what entity to copy.
        /// </param>
        /// <param name="rotationCenterPointId">
        /// The rotational center the modifier will use to figure out the path for the clones.
        /// </param>
        /// <param name="angleToFillVariableName">
        /// The variable name for the angle of the radius to fill.
        /// </param>
        /// <param name="angleToFillValue">
        /// The default value of the angle of the radius to fill.
        /// </param>
        /// <param name="countVariableName">
        /// The variable name for the count of the clones between the two endpoints.
        /// </param>
        /// <param name="countValue">
        /// The default value of the count of the clones between the two endpoints.
        /// </param>
        public PolarArrayModifier(
            Guid insertionPointId,
            Guid rotationCenterPointId,
            string angleToFillVariableName,
            double angleToFillValue,
            string countVariableName,
            double countValue) :
            base("", 0)
        {
            // The base control gets an empty name and zero value; the real settings live in the
            // two child controls.
            _insertionPointId = insertionPointId;
            _rotationCenterPointId = rotationCenterPointId;

            _angleToFillControl = MakeControl(ChildType.AngleToFill, angleToFillVariableName, angleToFillValue);
            _countControl = MakeControl(ChildType.Count, countVariableName, countValue);
        }

        /// <summary>
        /// Used by the With methods to reuse existing child controls without rebuilding them.
        /// </summary>
        private PolarArrayModifier(
            Guid insertionPointId,
            Guid rotationCenterPointId,
            ChildControl angleToFillControl,
            ChildControl countControl) :
            base("", 0)
        {
            _insertionPointId = insertionPointId;
            _rotationCenterPointId = rotationCenterPointId;

            _angleToFillControl = angleToFillControl;
            _countControl = countControl;
        }

        /// <summary>
        /// The control point of the entity to duplicate.
        /// </summary>
        public Guid InsertionPointId
        {
            get { return _insertionPointId; }
        }

        /// <summary>
        /// The center of rotation for this control.
        /// </summary>
        public Guid RotationCenterPointId
        {
            get { return _rotationCenterPointId; }
        }

        /// <summary>
        /// The variable name of the angle to fill for this control.
        /// </summary>
        public string AngleToFillVariableName
        {
            get { return _angleToFillControl.VariableName; }
        }

        /// <summary>
        /// The angle to fill for this control.
        /// </summary>
        public double AngleToFillValue
        {
            get { return _angleToFillControl.Value; }
        }

        /// <summary>
        /// The variable name of the count for this control.
        /// </summary>
        public string CountVariableName
        {
            get { return _countControl.VariableName; }
        }

        /// <summary>
        /// The count for this control.
        /// </summary>
        public double CountValue
        {
            get { return _countControl.Value; }
        }

        /// <summary>
        /// Polar arrays use the "Duplicate" positioner type.
        /// </summary>
        public override ControlPositionerType ControlType
        {
            get { return ControlPositionerType.Duplicate; }
        }

        /// <summary>
        /// Right now, all we know how to pass back is two points that represent bounds.
        /// Unfortunately, since this operation is rotational based we lose X-Y relativity
        /// So we just send back four points that are located at the 
        /// insertion point, then the rotation center point, then 
        /// then insertion point rotated plus AngleOffset, then
        /// the insertion point rotated minus AngleOffset.
        /// This should always return a valid rectangular bounds ;).
        /// </summary>
        /// <returns>
        /// <see cref="RectangularBounds"/> containing {InsertionPoint, RotationCenter, InsertionPointRotatedCCW, InsertionPointRotatedCW}
        /// </returns>
        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            // Both ids must exist in the pattern's TemplatePoints, or the dictionary lookup
            // throws.
            var insertionPoint = pattern.TemplatePoints[_insertionPointId];
            var rotationCenterPoint = pattern.TemplatePoints[_rotationCenterPointId];
            var difference = insertionPoint - rotationCenterPoint;
            // The rotated differences from the centre are moved back by the centre so they sit
            // next to the insertion point.
            var rccwDifference = rotationCenterPoint + difference.Rotate(AngleOffset);
            var rcwDifference = rotationCenterPoint + difference.Rotate(-AngleOffset);

            // The bounds cover the insertion point, the centre and the two rotated insertion
            // points.
            return CheckBounds(new RectangularBounds(
                insertionPoint,
                rotationCenterPoint,
                rccwDifference,
                rcwDifference));
        }

        /// <summary>
        /// Modifies the pattern - duplicates the entities in the pattern and 
        /// transforms them in place according to the values that have already been measured
        /// and calculated in the path.
        /// </summary>
        /// <param name="pattern">
        /// The <see cref="TemplatePattern"/> that contains the points to be modified.
        /// </param>
        internal override void ModifyPattern(TemplatePattern pattern, MeasuredValueHelper helper)
        {
            // The angle to fill is measured in degrees and converted to radians here.
            var totalAngle = CallabexMath.ToRadians(helper.MeasuredLengths.GetControlValue(helper.PatternId, _angleToFillControl));
            // The count is truncated toward zero by the cast, so 3.9 gives 3 copies in total
            // including the original.
            var numIntervals = (int)helper.MeasuredLengths.GetControlValue(helper.PatternId, _countControl);

            List<Entity> starterEntities;
            // When the insertion point belongs to a group, every entity of that group is copied;
            // otherwise only the single entity mapped to the insertion point is.
            var insertionPointGroup = pattern.Groups.GetGroup(_insertionPointId);
            if (insertionPointGroup != null)
            {
                // First throws if a group lists an id that has no matching entity in the pattern.
                starterEntities = insertionPointGroup.Entities.Select(
                    id => pattern.Entities.First(e => e.PersistentId == id))
                    .ToList();
            }
            else
            {
                var insertionPoint = pattern.TemplatePoints[_insertionPointId];
                var entityId = insertionPoint.EntityMaps.GetEntityFromInsertionPoint();
                starterEntities = new List<Entity>
                {
                    pattern.Entities.First(e => e.PersistentId == entityId)
                };
            }

            var center = pattern.TemplatePoints[_rotationCenterPointId];
            // For a full turn (within 0.001 rad of 2π) the last copy would land on the original,
            // so the angle is split into count intervals; otherwise into count - 1 so the last
            // copy sits at the end angle. Example: 90° with count 4 gives 30° steps; 360° with
            // count 4 gives 90° steps. A count of 1 on a partial angle divides by zero, but the
            // loop then never runs.
            var incrementSize = (2 * Math.PI - Math.Abs(totalAngle) < 0.001 ? totalAngle / numIntervals : totalAngle / (numIntervals - 1));
            var currentAngle = incrementSize;

            // Starts at 1 because the original entities already occupy angle zero; a count of 0 or
            // 1 adds no copies.
            for (var i = 1; i < numIntervals; i++)
            {
                //Create a transform that rotates about the center by the current angle
                var transformToApply = GetTransform(center, currentAngle);

                //Copy each starter entity and apply the transform to the copy
                foreach (var starterEntity in starterEntities)
                {
                    // Copies are added to the pattern; the starter entities themselves are left in
                    // place.
                    var entityCopy = starterEntity.Copy();
                    entityCopy.Transform(transformToApply);
                    pattern.Entities.Add(entityCopy);
                }

                currentAngle = currentAngle + incrementSize;
            }
        }

        private static Transform2d GetTransform(Point2d center, double angle)
        {
            var transform = new Transform2d();
            // Rotation is about the origin, so the centre is moved to the origin, rotated, and
            // moved back; the translations are skipped when the centre already is the origin.
            if (!center.Equals(Point2d.Zero)) transform.Translate(-center);
            transform.Rotate(angle);
            if (!center.Equals(Point2d.Zero)) transform.Translate(center);
            return transform;
        }

        private ChildControl MakeControl(ChildType key, string variableName, double value)
        {
            switch (key)
            {
                case ChildType.AngleToFill:
                    return new ChildControl(
                        ControlPositionerType.Angle,
                        true,
                        variableName,
                        value);
                case ChildType.Count:
                    return new ChildControl(
                        ControlPositionerType.Horizontal,
                        true,
                        variableName,
                        value);
                default:
                    // Only reached if a new ChildType member is added without a matching case.
                    throw new ArgumentOutOfRangeException("key", key, null);
            }
        }

        public override bool UsesVariableName(string variableName)
        {
            // True when either child control uses the name; the base VariableName is always empty
            // here.
            return AngleToFillVariableName == variableName || CountVariableName == variableName;
        }

        public override Control With(string variableName = null, double? value = null)
        {
            // Ignores both arguments and returns a copy with the same child controls.
            return new PolarArrayModifier(_insertionPointId, _rotationCenterPointId, _angleToFillControl, _countControl);
        }

        public PolarArrayModifier With(
            string angleToFillVariableName = null,
            double? angleToFillValue = null,
            string countVariableName = null,
            double? countValue = null)
        {
            // A child control is rebuilt only when one of its arguments is given; otherwise the
            // existing one is reused.
            var angleToFillControl = (angleToFillVariableName != null || angleToFillValue != null 
                ? MakeControl(ChildType.AngleToFill, angleToFillVariableName ?? _angleToFillControl.VariableName, angleToFillValue ?? _angleToFillControl.Value) 
                : null);
            var countControl = (countVariableName != null || countValue != null
                ? MakeControl(ChildType.Count, countVariableName ?? _countControl.VariableName, countValue ?? _countControl.Value)
                : null);
            return new PolarArrayModifier(_insertionPointId, _rotationCenterPointId, angleToFillControl ?? _angleToFillControl, countControl ?? _countControl);
        }

        public IMultiVariableControl ReplaceVariableMentions(string oldVariableName, string newVariableName)
        {
            // Null arguments leave the matching child control unchanged, so only children using
            // the old name are renamed.
            return With(AngleToFillVariableName == oldVariableName ? newVariableName : null, null,
                CountVariableName == oldVariableName ? newVariableName : null, null);
        }
    }
}
