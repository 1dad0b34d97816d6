/*
 * Converts lengths and angles between a selected unit and fixed bases: inches for length and
 * radians for angle. Instances are created only inside the class and cached lazily in static
 * fields. There is one Current instance whose units can be changed, plus one shared instance per
 * length unit and per angle unit, handed out by the named properties or by the two GetUnits
 * overloads. Callers convert values or points with ToInches/FromInches and ToRadians/FromRadians,
 * which switch on the instance's stored unit. A unit change raises the matching event only when
 * the value actually differs.
 */
using System;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// Stores data about the coordinate system and angle units
    /// </summary>
    public sealed class Units
    {    
	// **********************************************
	// ***** PRIVATE STATIC MEMBER VARIABLES ********
	// **********************************************
        
        private static Units _current;
        /// <summary>
        /// Each per-unit instance is built on the first read of its property and returned on every
        /// later read. The length instances keep the default Degrees angle unit, and the angle
        /// instances keep the default Inches length unit.
        /// </summary>
        private static Units _unitsInches;
        private static Units _unitsFeet;
        private static Units _unitsYards;
        private static Units _unitsMillimeters;
        private static Units _unitsCentimeters;
        private static Units _unitsMeters;
        private static Units _unitsDegrees;
        private static Units _unitsRadians;


	// **********************************************
	// ***** PRIVATE MEMBER VARIABLES ***************
	// **********************************************

        private LengthUnits _lengthUnits = LengthUnits.Inches;
        /// <summary>
        /// These defaults, inches and degrees, are what every instance starts with, including
        /// Current when it is first created.
        /// </summary>
        private AngleUnits _angleUnits = AngleUnits.Degrees;


	// **********************************************
	// ***** CONSTRUCTION ***************************
	// **********************************************

        private Units() { }


	// **********************************************
	// ***** STATIC FUNCTION MEMBERS ****************
	// **********************************************

        /// <summary>
        /// Gets an instance of the current units
        /// </summary>
        public static Units Current
        {
            get
            {
                // Current is created on first access with the field defaults. Later reads return
                // the same object, so changes made through its setters are seen by every caller of
                // Current.
                if(_current == null)
                {
                    _current = new Units();
                }

                return _current;
            }
        }

        /// <summary>
        /// Gets an instance of the inches units object
        /// </summary>
        public static Units Inches
        {
            get
            {
                if(_unitsInches == null)
                {
                    _unitsInches = new Units();
                    // The backing field is written directly because the LengthUnits setter throws
                    // for any instance other than Current.
                    _unitsInches._lengthUnits = LengthUnits.Inches;
                }

                return _unitsInches;
            }
        }

        /// <summary>
        /// Gets an instance of the feet units object
        /// </summary>
        public static Units Feet
        {
            get
            {
                if(_unitsFeet == null)
                {
                    _unitsFeet = new Units();
                    _unitsFeet._lengthUnits = LengthUnits.Feet;
                }

                return _unitsFeet;
            }
        }

        /// <summary>
        /// Gets an instance of the yards units object
        /// </summary>
        public static Units Yards
        {
            get
            {
                if(_unitsYards == null)
                {
                    _unitsYards = new Units();
                    _unitsYards._lengthUnits = LengthUnits.Yards;
                }

                return _unitsYards;
            }
        }

        /// <summary>
        /// Gets an instance of the millimeters units object
        /// </summary>
        public static Units Millimeters
        {
            get
            {
                if(_unitsMillimeters == null)
                {
                    _unitsMillimeters = new Units();
                    _unitsMillimeters._lengthUnits = LengthUnits.Millimeters;
                }

                return _unitsMillimeters;
            }
        }

        /// <summary>
        /// Gets an instance of the centimeters units object
        /// </summary>
        public static Units Centimeters
        {
            get
            {
                if(_unitsCentimeters == null)
                {
                    _unitsCentimeters = new Units();
                    _unitsCentimeters._lengthUnits = LengthUnits.Centimeters;
                }

                return _unitsCentimeters;
            }
        }

        /// <summary>
        /// Gets an instance of the meters units object
        /// </summary>
        public static Units Meters
        {
            get
            {
                if(_unitsMeters == null)
                {
                    _unitsMeters = new Units();
                    _unitsMeters._lengthUnits = LengthUnits.Meters;
                }

                return _unitsMeters;
            }
        }

        /// <summary>
        /// Gets an instance of the units represented by "type"
        /// </summary>
        /// <param name="type">The units</param>
        /// <returns>The units object</returns>
        public static Units GetUnits(LengthUnits type)
        {
            // Any value not listed falls back to the Inches instance rather than throwing.
            switch(type)
            {
                case LengthUnits.Inches:
                    return Inches;
                case LengthUnits.Feet:
                    return Feet;
                case LengthUnits.Yards:
                    return Yards;
                case LengthUnits.Millimeters:
                    return Millimeters;
                case LengthUnits.Centimeters:
                    return Centimeters;
                case LengthUnits.Meters:
                    return Meters;
                default:
                    return Inches;
            }
        }

        /// <summary>
        /// Gets an instance of the degrees units
        /// </summary>
        public static Units Degrees
        {
            get
            {
                if(_unitsDegrees == null)
                {
                    _unitsDegrees = new Units();
                    // This goes through the AngleUnits setter, which has no Current check. Degrees
                    // is already the default, so nothing changes and no event is raised. The
                    // Radians case below does raise AngleUnitsChanged, but before the instance is
                    // returned, so no handler can be attached yet.
                    _unitsDegrees.AngleUnits = AngleUnits.Degrees;
                }

                return _unitsDegrees;
            }
        }

        /// <summary>
        /// Gets an instance of the radians units
        /// </summary>
        public static Units Radians
        {
            get
            {
                if(_unitsRadians == null)
                {
                    _unitsRadians = new Units();
                    _unitsRadians.AngleUnits = AngleUnits.Radians;
                }

                return _unitsRadians;
            }
        }

        /// <summary>
        /// Gets an instance of the units (radians or degrees)
        /// </summary>
        /// <param name="type">The type of units (radians or degrees)</param>
        /// <returns>The units object</returns>
        public static Units GetUnits(AngleUnits type)
        {
            // Any value not listed falls back to Radians, whereas the length overload falls back
            // to Inches.
            switch(type)
            {
                case AngleUnits.Radians:
                    return Radians;
                case AngleUnits.Degrees:
                    return Degrees;
                default:
                    return Radians;
            }
        }


	// **********************************************
	// ***** PUBLIC MEMBER FUNCTIONS ****************
	// **********************************************

        public LengthUnits LengthUnits
        {
            get { return _lengthUnits; }
            set
            {
                // This is a reference comparison against the cached Current instance, so every
                // shared per-unit instance rejects changes. If Current has never been read,
                // _current is null and every instance throws here.
                if(this != _current)
                    throw new InvalidOperationException("Only the current units can be changed");

                // Assigning the value already held does nothing and raises no event.
                if(_lengthUnits != value)
                {
                    _lengthUnits = value;
                    OnLengthUnitsChanged(EventArgs.Empty);
                }
            }
        }
        public event EventHandler LengthUnitsChanged;
        private void OnLengthUnitsChanged(EventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate, even if the last subscriber detaches in between.
            EventHandler handler = LengthUnitsChanged;
            if(handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Each coordinate is converted independently through the scalar overload, using this
        /// instance's length unit.
        /// </summary>
        public Point2d ToInches(Point2d pt)
        {
            return new Point2d(ToInches(pt.X), ToInches(pt.Y));
        }

        public Point2d FromInches(Point2d pt)
        {
            return new Point2d(FromInches(pt.X), FromInches(pt.Y));
        }

        /// <summary>
        /// Multiplies by the number of inches in one of the stored unit. The metric factors follow
        /// from 25.4 mm per inch: in Millimeters, 25.4 × 0.0393700787 ≈ 1 inch. In Feet, 2 becomes
        /// 24.
        /// </summary>
        public double ToInches(double d)
        {
            switch(_lengthUnits)
            {
                case LengthUnits.Inches: return d;
                case LengthUnits.Feet: return d * 12d;
                case LengthUnits.Yards: return d * 36d;
                case LengthUnits.Millimeters: return d * 39.37007874015748e-03d;
                case LengthUnits.Centimeters: return d * 393.7007874015748e-03d;
                case LengthUnits.Meters: return d * 39.37007874015748d;
                // This is reached only when _lengthUnits holds a value outside the named cases,
                // such as an integer cast to the enum.
                default: throw new InvalidOperationException(string.Format("The length unit: \"{0}\" is not valid.", _lengthUnits));
            }
        }

        /// <summary>
        /// This is the exact inverse of ToInches, dividing by the same factors. In Feet, 24 inches
        /// returns 2; in Meters, 39.37007874015748 inches returns 1.
        /// </summary>
        public double FromInches(double d)
        {
            switch(_lengthUnits)
            {
                case LengthUnits.Inches: return d;
                case LengthUnits.Feet: return d / 12d;
                case LengthUnits.Yards: return d / 36d;
                case LengthUnits.Millimeters: return d / 39.37007874015748e-03d;
                case LengthUnits.Centimeters: return d / 393.7007874015748e-03d;
                case LengthUnits.Meters: return d / 39.37007874015748d;
                // As in ToInches, this is reached only for an enum value outside the six named
                // units.
                default: throw new InvalidOperationException(string.Format("The length unit: \"{0}\" is not valid.", _lengthUnits));
            }
        }

        public AngleUnits AngleUnits
        {
            get { return _angleUnits; }
            set
            {
                // Unlike LengthUnits, this setter accepts a change on any instance, not just
                // Current. The event fires only when the stored value actually changes.
                if(_angleUnits != value)
                {
                    _angleUnits = value;
                    OnAngleUnitsChanged(EventArgs.Empty);
                }
            }
        }
        public event EventHandler AngleUnitsChanged;
        private void OnAngleUnitsChanged(EventArgs e)
        {
            // The handler is copied to a local for the same reason as in OnLengthUnitsChanged: a
            // subscriber detaching mid-call cannot leave a null delegate to invoke.
            EventHandler handler = AngleUnitsChanged;
            if(handler != null)
                handler(this, e);
        }

        /// <summary>
        /// In Degrees, 180 becomes π by multiplying by π / 180; in Radians the value is returned
        /// unchanged.
        /// </summary>
        public double ToRadians(double d)
        {
            switch(_angleUnits)
            {
                case AngleUnits.Radians: return d;
                case AngleUnits.Degrees: return d * Math.PI / 180d;
                // This is reached only for an AngleUnits value other than Radians or Degrees.
                default: throw new InvalidOperationException(string.Format("The angle unit: \"{0}\" is not valid.", _angleUnits));
            }
        }

        /// <summary>
        /// This is the inverse of ToRadians, dividing by π then multiplying by 180. In Degrees, π /
        /// 2 returns 90.
        /// </summary>
        public double FromRadians(double d)
        {
            switch(_angleUnits)
            {
                case AngleUnits.Radians: return d;
                case AngleUnits.Degrees: return d / Math.PI * 180d;
                default: throw new InvalidOperationException(string.Format("The angle unit: \"{0}\" is not valid.", _angleUnits));
            }
        }
    }
}
