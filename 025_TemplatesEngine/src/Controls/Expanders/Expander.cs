using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Templates.Engine.Exceptions;

namespace Templates.Engine.Controls.Expanders
{
    /// <summary>
    /// Expanding control class.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class Expander : Control
    {
        /// <summary>
        /// The offset used when creating the expander iteration.
        /// </summary>
        public const double ExpanderOffset = 5;

        /// <summary>
        /// Metadata storing the fraction to expand all points by on the object.
        /// </summary>
        [DataMember(Name = "FractionOfPattern")]
        private readonly float _fraction;

        /// <summary>
        /// Metadata storing the direction of the expander object.
        /// </summary>
        [DataMember(Name = "Direction")]
        private readonly ControlDirection _direction;

        /// <summary>
        /// Constructor for the expander control.
        /// </summary>
        public Expander(
            float fractionOfPattern,
            ControlDirection direction,
            string variableName = "",
            double value = 0)
            :
            base(variableName, value)
        {
            // An expander must point in a cardinal direction; Undetermined throws.
            if (direction == ControlDirection.Undetermined)
            {
                throw new ArgumentException("Direction cannot be undetermined.");
            }
            // The fraction is clamped to the range 0 to 1.
            if (fractionOfPattern > 1)
            {
                _fraction = 1;
            }
            else if (fractionOfPattern < 0)
            {
                _fraction = 0;
            }
            else
            {
                _fraction = fractionOfPattern;
            }
            _direction = direction;
        }

        /// <summary>
        /// The direction of the control.
        /// </summary>
        public ControlDirection Direction
        {
            get
            {
                return _direction;
            }
        }

        /// <summary>
        /// The percentage of the pattern, if we use an absolute position, that should be covered after expansion.
        /// </summary>
        public float FractionOfPattern
        {
            get
            {
                return _fraction;
            }
        }

        /// <summary>
        /// Used to determine the test for whether a given point is affected.
        /// </summary>
        public bool IsVertical()
        {
            return _direction == ControlDirection.Down || _direction == ControlDirection.Up;
        }

        /// <summary>
        /// The control type of this instance.
        /// Will either return vertical or horizontal ControlPositionerType values.
        /// </summary>
        public override ControlPositionerType ControlType
        {
            get
            {
                return IsVertical() ? ControlPositionerType.Vertical : ControlPositionerType.Horizontal;
            }
        }

        /// <summary>
        /// Expanders always use variables.
        /// </summary>
        public override bool UsesVariable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Expanders, since they are user-defined control positioners, never use measured lengths.
        /// </summary>
        public override bool CanUseMeasuredLengthVariable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the points that are affected by the instance, given a set of points and the bounds of the pattern.
        /// </summary>
        /// <param name="patternPoints">
        /// Points of the pattern to check.
        /// </param>
        /// <param name="patternBounds">
        /// The bounds of the pattern.
        /// </param>
        /// <returns>
        /// The points that will be affected by expanding according to the control variable / fraction & direction parameters.
        /// </returns>
        public IEnumerable<Guid> GetAffectedPoints(TemplatePointDictionary patternPoints, RectangularBounds patternBounds)
        {
            // At fraction 1 for Up or Left, or 0 for Down or Right, every point is affected,
            // without using the bounds.
            if ((Math.Abs(_fraction - 1) < float.Epsilon && (_direction == ControlDirection.Up || _direction == ControlDirection.Left)) ||
                (Math.Abs(_fraction) < float.Epsilon && (_direction == ControlDirection.Down || _direction == ControlDirection.Right)))
            {
                return patternPoints.Select(p => p.Key);
            }

            // The vertical cutoff is measured down from the top, the horizontal one across from
            // the left. Example: bounds with Min.X 0, width 10 and fraction 0.3 give a horizontal
            // cutoff of 3.
            var cutoff = IsVertical()
                ? patternBounds.Max.Y - (patternBounds.Height*_fraction)
                : (patternBounds.Min.X + (patternBounds.Width*_fraction));

            switch (_direction)
            {
                case ControlDirection.Up:
                    // Comparisons are inclusive, so points exactly on the cutoff are affected.
                    var upwardAffectedPoints = patternPoints.Where(p => p.Value.Y >= cutoff);
                    return upwardAffectedPoints.Select(p => p.Key);
                case ControlDirection.Down:
                    var downwardAffectedPoints = patternPoints.Where(p => p.Value.Y <= cutoff);
                    return downwardAffectedPoints.Select(p => p.Key);
                case ControlDirection.Right:
                    var rightwardAffectedPoints = patternPoints.Where(p => p.Value.X >= cutoff);
                    return rightwardAffectedPoints.Select(p => p.Key);
                case ControlDirection.Left:
                    var leftwardAffectedPoints = patternPoints.Where(p => p.Value.X <= cutoff);
                    return leftwardAffectedPoints.Select(p => p.Key);
                default:
                    throw new TemplatesEngineException("Expander must point in a cardinal direction.", null);
            }
        }

        /// <summary>
        /// Gets whether a given point is affected, using bounds, fraction and direction data to determine
        /// the cutoff point.
        /// </summary>
        /// <param name="point">
        /// The <see cref="TemplatePoint"/> to check.
        /// </param>
        /// <param name="cutoff">
        /// The bounds cutoff point.
        /// </param>
        /// <param name="direction">
        /// The direction of the expander.
        /// </param>
        /// <param name="fraction">
        /// The fraction of the pattern to limit the expansion to.
        /// </param>
        /// <returns>
        /// Whether the point is affected by the expansion by this expander.
        /// </returns>
        public static bool IsPointAffected(
            TemplatePoint point,
            double cutoff,
            ControlDirection direction,
            float fraction)
        {
            // The same full-pattern shortcut as in GetAffectedPoints, so the two agree for a given
            // cutoff.
            if ((Math.Abs(fraction - 1) < float.Epsilon && (direction == ControlDirection.Up || direction == ControlDirection.Left)) ||
                (Math.Abs(fraction) < float.Epsilon && (direction == ControlDirection.Down || direction == ControlDirection.Right)))
            {
                return true;
            }

            switch (direction)
            {
                case ControlDirection.Up:
                    return point.Y >= cutoff;
                case ControlDirection.Down:
                    return point.Y <= cutoff;
                case ControlDirection.Right:
                    return point.X >= cutoff;
                case ControlDirection.Left:
                    return point.X <= cutoff;
                default:
                    throw new TemplatesEngineException("Expander must point in a cardinal direction.", null);
            }
        }

        /// <summary>
        /// Makes a copy of this instance with the provided parameters.
        /// </summary>
        /// <param name="variableName">
        /// The new variable name.
        /// </param>
        /// <param name="value">
        /// The new value.
        /// </param>
        /// <param name="fraction">
        /// The new fraction.
        /// </param>
        /// <param name="direction">
        /// The new direction.
        /// </param>
        /// <returns>
        /// A copy of this object with the provided changes.
        /// </returns>
        public Expander With(string variableName = null, double? value = null, float? fraction = null, ControlDirection? direction = null)
        {
            // Goes through the constructor, so a new fraction is clamped to 0 to 1 and an
            // Undetermined direction throws.
            return new Expander(fraction ?? FractionOfPattern, direction ?? Direction, variableName ?? VariableName, value ?? Value);
        }

        /// <summary>
        /// Makes a copy of this instance with the provided parameters.
        /// </summary>
        /// <param name="variableName">
        /// The new variable name.
        /// </param>
        /// <param name="value">
        /// The new value.
        /// </param>
        /// <returns>
        /// A copy of this object with the provided changes.
        /// </returns>
        public override Control With(string variableName = null, double? value = null)
        {
            return With(variableName, value, null, null);
        }

        /// <summary>
        /// Returns the bounds of the expander - there's no reason to do anything here except
        /// give the bounds of the current pattern plus 5 units to either side.
        ///
        /// Expanders always affect the entire pattern.
        /// </summary>
        /// <returns>
        /// The<see cref="RectangularBounds"/>.
        /// </returns>
        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            var bounds = pattern.GetBoxPerimeterBounds();
            var points = new List<Point2d>(bounds);
            // A vertical expander widens the bounds by the offset on the left and right; a
            // horizontal one widens them above and below.
            if (ControlType == ControlPositionerType.Vertical)
            {
                points.Add(new Point2d(bounds.Min.X - ExpanderOffset, bounds.Min.Y));
                points.Add(new Point2d(bounds.Max.X + ExpanderOffset, bounds.Max.Y));
            }
            else
            {
                points.Add(new Point2d(bounds.Min.X, bounds.Min.Y - ExpanderOffset));
                points.Add(new Point2d(bounds.Max.X, bounds.Max.Y + ExpanderOffset));
            }
            // Unlike other controls, the result is not passed through CheckBounds.
            return new RectangularBounds(points);
        }
    }
}
