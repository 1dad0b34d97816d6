using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// RotationConstraint limits the rotations a copy of the containing pattern may take.
    /// </summary>
    /// <remarks>
    /// Step is the angle (radians) between allowed rotations: 0 means the pattern may not rotate, and
    /// FreeRotationValue marks free rotation. Tilt is how far (radians) a rotation may deviate from the
    /// nearest step.
    /// </remarks>
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [ObfuscationAttribute(Exclude = true)]
    [Serializable]
    public class RotationConstraint : PatternConstraint
    {
        /// <summary>
        /// The step that stands for free rotation; smaller non-zero steps are raised to it.
        /// </summary>
        public const double FreeRotationValue = 0.001;

        /// <summary>
        /// Any rotation is allowed.
        /// </summary>
        public static readonly RotationConstraint FullRotation = new RotationConstraint(new NonnegativeDouble(FreeRotationValue, 1e-5), 0);

        [DataMember(Name = "Step")]
        private readonly NonnegativeDouble _step;

        [DataMember(Name = "Tilt")]
        private readonly double _tilt;

        public RotationConstraint() : this(new NonnegativeDouble(FreeRotationValue, 1e-5), 0)
        {
        }

        public RotationConstraint(NonnegativeDouble step, double tilt)
        {
            _step = step;
            _tilt = tilt;
        }

        public NonnegativeDouble Step => _step;

        public double Tilt => _tilt;

        /// <summary>
        /// A step of 0 locks the pattern at its initial rotation.
        /// </summary>
        public bool CanRotate()
        {
            return (double)_step > double.Epsilon;
        }

        /// <summary>
        /// Snaps the rotation to the nearest allowed rotation of this constraint, counted from the
        /// initial copy rotation.
        /// </summary>
        public double GetNearestConstrainedRotation(double rotation, double initialCopyRotation)
        {
            return GetNearestRotation(rotation, _step, _tilt, initialCopyRotation);
        }

        /// <summary>
        /// Snaps a rotation to offset + n * step. A rotation within tilt of that value is kept as it is,
        /// a rotation further away is moved to step ± tilt. A step of 0 allows only the offset.
        /// </summary>
        public static double GetNearestRotation(double rotation, NonnegativeDouble step, double tilt = 0, double offset = 0)
        {
            double stepValue = step;
            if (stepValue <= double.Epsilon)
                return offset;

            double snapped = offset + stepValue * Math.Round((rotation - offset) / stepValue);
            double tiltValue = Math.Abs(tilt);
            if (rotation - snapped > tiltValue)
                return snapped + tiltValue;
            if (rotation - snapped < -tiltValue)
                return snapped - tiltValue;
            return rotation;
        }

        /// <summary>
        /// Null arguments keep the current values.
        /// </summary>
        public RotationConstraint With(NonnegativeDouble? step = null, double? tilt = null)
        {
            return new RotationConstraint(step ?? _step, tilt ?? _tilt);
        }

        public RotationConstraint WithStep(NonnegativeDouble step)
        {
            return With(step: step);
        }

        public RotationConstraint Clone()
        {
            return new RotationConstraint(_step, _tilt);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RotationConstraint);
        }

        public bool Equals(RotationConstraint other)
        {
            if (other is null)
                return false;
            return ((double)Step).Equals((double)other.Step) && Tilt.Equals(other.Tilt);
        }

        public override int GetHashCode()
        {
            return ((double)Step).GetHashCode() ^ Tilt.GetHashCode();
        }
    }
}
