/*
 * Holds the settings for nesting a pattern: a rotation constraint, a tilt, a quota with its
 * multiplier, a limits flag, and the fill style and colour for the pattern and for its copies.
 * Properties wrap each private field without checking values. A copy constructor duplicates all
 * ten settings. The equality operators, Equals and GetHashCode compare or combine those same ten
 * values, so two instances with matching settings count as equal.
 */
using System;

namespace Quaneren.Core
{
    public class NestingConstraints
    {
        private double _tilt = 0;
        private bool _InitialAngleFromPattern;
        private Constraint _constraint = Constraint.None;
        private bool _enforceLimits;
        /// <summary>
        /// Quota and its multiplier both start at 1 rather than 0, and neither setter checks the
        /// range.
        /// </summary>
        private int _quota = 1;
        private int _quotaMultplier = 1;
        private FillStyle _patternFillStyle;
        private FillStyle _copyFillStyle;
        private CallabexColor _patternFillColor;
        private CallabexColor _copyFillColor;

        /// <summary>
        /// The other fields keep their initializer values: no tilt, Constraint.None and both flags
        /// false.
        /// </summary>
        public NestingConstraints()
        {
            PatternFillColor = CallabexColor.White;
            CopyFillColor = CallabexColor.White;
            PatternFillStyle = FillStyle.Material;
            CopyFillStyle = FillStyle.None;
        }

        /// <summary>
        /// This copies every value that Equals compares, so a new copy compares equal to its
        /// source. A field added later must also be added here, in Equals and in GetHashCode. A
        /// null argument throws NullReferenceException on the first field access.
        /// </summary>
        public NestingConstraints(NestingConstraints constraints)
        {
            _constraint = constraints._constraint;
            _enforceLimits = constraints._enforceLimits;
            _InitialAngleFromPattern = constraints._InitialAngleFromPattern;
            _quota = constraints._quota;
            _quotaMultplier = constraints._quotaMultplier;
            _tilt = constraints._tilt;
            CopyFillColor = constraints.CopyFillColor;
            CopyFillStyle = constraints.CopyFillStyle;
            PatternFillColor = constraints.PatternFillColor;
            PatternFillStyle = constraints.PatternFillStyle;
        }
        public bool InitialAngleFromPattern { get { return _InitialAngleFromPattern; } set { _InitialAngleFromPattern = value; } }
        public bool EnforceLimits { get { return _enforceLimits; } set { _enforceLimits = value; } }
        public double Tilt { get { return _tilt; } set { _tilt = value; } }
        /// <summary>
        /// Uses exact floating-point comparison, so any nonzero tilt, however small, counts as a
        /// tilt.
        /// </summary>
        public bool HasTilt { get { return ( Tilt == 0 ? false : true ); } }
        /// <summary>
        /// Converts the constraint to radians; for example Angle90 gives π/2 ≈ 1.571.
        /// Constraint.None and any value not listed fall through to 0.
        /// </summary>
        public double Angle
        {
            get
            {
                switch ( Constraint )
                {
                    case Constraint.Angle45:
                        return Math.PI / 4;
                    case Constraint.Angle90:
                        return Math.PI / 2;
                    case Constraint.Angle180:
                        return Math.PI;
                }
                return 0;
            }
        }

        public bool IsConstrained { get { return ( Constraint == Constraint.None ? false : true ); } }
        public Constraint Constraint { get { return _constraint; } set { _constraint = value; } }
        public int Quota { get { return _quota; } set { _quota = value; } }
        public int QuotaMultiplier { get { return _quotaMultplier; } set { _quotaMultplier = value; } }
        public FillStyle PatternFillStyle { get { return _patternFillStyle; } set { _patternFillStyle = value; } }
        public FillStyle CopyFillStyle { get { return _copyFillStyle; } set { _copyFillStyle = value; } }
        public CallabexColor PatternFillColor { get { return _patternFillColor; } set { _patternFillColor = value; } }
        public CallabexColor CopyFillColor { get { return _copyFillColor; } set { _copyFillColor = value; } }
        /// <summary>
        /// Handles nulls first, so two nulls are equal and exactly one null is unequal, without
        /// calling Equals on a null reference.
        /// </summary>
        public static bool operator ==( NestingConstraints a, NestingConstraints b )
        {
            if ( System.Object.Equals( a, null ) )
            {
                if ( System.Object.Equals( b, null ) ) return true;
                return false;
            }
            if ( System.Object.Equals( b, null ) ) return false;
            return a.Equals( (object) b );
        }
        public static bool operator !=( NestingConstraints a, NestingConstraints b )
        {
            return !(a == b);
        }

        public override bool Equals( object obj )
        {
            if ( obj == null ) return false;
            // A non-null argument of another type throws an ArgumentException instead of returning
            // false.
            if ( !( obj is NestingConstraints ) ) throw new ArgumentException( "Cannot compare with different object types.", "obj" );
            NestingConstraints that = obj as NestingConstraints;
            if ( that.Constraint != Constraint ) return false;
            if ( that.EnforceLimits != EnforceLimits ) return false;
            if ( that.InitialAngleFromPattern != InitialAngleFromPattern ) return false;
            if ( that.Quota != Quota ) return false;
            if ( that.QuotaMultiplier != QuotaMultiplier ) return false;
            // Tilts must match exactly, with no tolerance.
            if ( that.Tilt != Tilt ) return false;
            if ( that.PatternFillStyle != PatternFillStyle ) return false;
            if ( that.CopyFillStyle != CopyFillStyle ) return false;
            if ( that.PatternFillColor != PatternFillColor ) return false;
            if ( that.CopyFillColor != CopyFillColor ) return false;

            return true;
        }
        public override int GetHashCode()
        {
            // XORs the same ten values that Equals compares, so equal instances always get equal
            // hash codes.
            return Constraint.GetHashCode() ^ EnforceLimits.GetHashCode() ^ InitialAngleFromPattern.GetHashCode() ^ Quota.GetHashCode() ^ QuotaMultiplier.GetHashCode() ^ Tilt.GetHashCode() ^ PatternFillStyle.GetHashCode() ^ CopyFillStyle.GetHashCode() ^ PatternFillColor.GetHashCode() ^ CopyFillColor.GetHashCode();
        }
    }
}
