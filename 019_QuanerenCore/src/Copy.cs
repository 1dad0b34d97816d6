using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
	/// <summary>
	/// One placed instance of a pattern: position, rotation and flip over the owner's geometry,
	/// with a cached transform and perimeter.
	/// </summary>
	public class Copy : IMinMaxable, ILocation2d, IRectangularBoundsProvider
	{	
		private Pattern _owner;
		private Point2d _pt;
		private double _initialOwnerRotation;
		private double _dRot = 0;
		private Transform2d _tm;
		private bool _bFlipped = false;
		private bool _bSelected = false;
		private bool _bThinPerimeter = true;
		
		private Poly2d _perim = null;

		public Copy(Pattern owner)
		{
			_owner = owner;
			if (owner != null)
			{
				if (_owner.NestingConstraints != null && _owner.NestingConstraints.InitialAngleFromPattern)
					_initialOwnerRotation = owner.Rotation;
				Flipped = owner.Flipped;
			}
		}

		public Copy Clone()
		{
		   // Properties are set after construction, so they replace the defaults the constructor
		   // takes from the owner.
		   return new Copy(_owner) { Position = Position, Rotation = Rotation, IsSelected = IsSelected, Flipped = Flipped };
		}

		public Pattern Owner
		{
			get {
				return _owner;
			}
			set
			{
				if(_owner != value)
				{
					_owner = value;
					// A new owner also clears the cached perimeter, because the perimeter comes
					// from the owner's geometry.
					Invalidate();
					_perim = null;
				}
			}
		}

		public Point2d Position
		{
			get
			{
				return _pt;
			}
			set
			{
				if (_pt != value)
				{
					_perim = null;
					_pt = value;
					Invalidate();
				}
			}
		}
		public double Rotation
		{
			get { 
				return _dRot; 
			}
			set
			{
				if (_dRot != value)
				{
					_perim = null;
					_dRot = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// For bookkeeping purposes, we need the rotation of the transform from which this copy was derived
		/// to be the actual rotation of this copy. This property accounts for that difference.
		/// </summary>
		public double ZeroRotation
		{
			get
			{
				NestingConstraints nc = _owner.NestingConstraints;
				if (nc == null || !nc.InitialAngleFromPattern)
					return 0;
				return _initialOwnerRotation;
			}
		}
		/// <summary>
		/// ConstrainedRotation is the rotation value that accounts for NestingContraints.
		/// Since we internally store the pure nestable rotation in the Rotation property,
		/// (which gets us the realworld rotation that took place, there is no other way to get
		/// the effect of the nesting constraints unless you store them redundantly, which we
		/// don't want to do.
		/// </summary>
		public double ConstrainedRotation
		{
			get
			{
				NestingConstraints constrains = _owner.NestingConstraints;
				if (constrains == null || !constrains.IsConstrained)
					return Rotation;
				//we store pure rotations in Rotation
				//we need to account for 0rotation first
				double dRotationZero = constrains.InitialAngleFromPattern? _owner.Rotation : 0d;
				if (constrains.Constraint == Constraint.RotationNotAllowed)
					return dRotationZero - ZeroRotation;
				//determine which rotation constraint to use, and then calculate its effect
				double dMultiplicityTimesI = System.Math.Round(Rotation / constrains.Angle);
				double dConstraintAngle = constrains.Angle * dMultiplicityTimesI;
				if (!constrains.HasTilt)
					return dConstraintAngle;
				// Tilt caps the deviation from the snapped angle: a Rotation of 100 with Tilt 5
				// gives 95.
				if (Rotation - dConstraintAngle > constrains.Tilt)
					return dConstraintAngle + constrains.Tilt;
				if (Rotation - dConstraintAngle < -constrains.Tilt)
					return dConstraintAngle - constrains.Tilt;
				return Rotation;
			}
		}
		/// <summary>
		/// ActualRotation is the rotation value that accounts for ConstrainedRotation and ZeroRotation, so you don't have to.
		/// </summary>
		public double ActualRotation
		{
			get
			{
				return ConstrainedRotation + ZeroRotation;
			}
		}
		public bool Flipped
		{
			get
			{
				return _bFlipped;
			}
			set
			{
				if (_bFlipped != value)
				{
					_bFlipped = value;
					// A flip also clears _perim, so the perimeter is rebuilt for the new flip.
					_perim = null;
					Invalidate();
				}
			}
		}

		public bool IsSelected
		{
			get
			{
				return _bSelected;
			}
			set
			{
				_bSelected = value;
			}
		}
		public ITransform2d CopyTransform
		{
			get
			{
                if (_tm == null)
                {
                    _tm = new Transform2d();
                    // Flip first, then rotation, then translation; the flip mirrors in pattern
                    // space before placement.
                    if (Flipped)
                        _tm.Scale(-1, 1);
                    _tm.Rotate(ActualRotation);
                    _tm.Translate(Position);
                }
				return _tm;
			}
		}
		public void Transform(ITransform2d tm)
		{
			Point2d pt2 = tm.Transform(Position + new Point2d(1, 0));
			Point2d pt = tm.Transform(Position);

			Position = pt;
			// Rotation picks up the transform's rotation, mirrored in sign for flipped copies.
			Rotation += (pt2 - pt).Angle * (Flipped? -1 : 1);
		}
		/// <summary>
		/// Use the thinned perimter for determining if copies overlap.  The thinned perimter
		/// is nice because it will allow parts to nest slightly closer than a regular perimeter. Note 
		/// this does not effect the final geometry in any way because only the copy perimeter is thinned.
		/// </summary>
		public bool ThinPerimeterForNesting
		{
			get
			{
				return _bThinPerimeter;
			}
			set
			{
				if(_bThinPerimeter != value)
				{
					_bThinPerimeter = value;
					_perim = null;
				}
			}
		}

		public IEnumerable<Point2d> Perimeter
		{
			get
			{
				if(_perim == null)
				{
					_perim = new Poly2d(CopyTransform.Transform(_owner.Perimeter));
					if (ThinPerimeterForNesting)
						_perim = _perim.Thin(.125);
				}
				// Callers get a read-only view; the cache is rebuilt after changes to position,
				// rotation, owner or thinning.
				return _perim.AsReadOnly();
			}
		}
		public void Invalidate()
		{
			_tm = null;
		}
		public double Area
		{
			get{
				return _owner.Area;
			}
		}

		#region IMinMaxable Members

		public MinMax MinMax
		{
			get {
				return new MinMax(Perimeter);
			}
		}

		public MinMax GetBounds()
		{
			return MinMax;
		}

		#endregion

		#region ILocation2d Members

		public void Move(Point2d v)
		{
			Position += v;
		}

		#endregion

		internal bool HitTest(Point2d pt)
		{
			// Maps a world point back into the pattern's own placement: it undoes this copy's move
			// and rotation, then applies the pattern's rotation and position.
			Transform2d tmEnt = new Transform2d();
			tmEnt.Translate(-Position);
			tmEnt.Rotate(-ActualRotation);
			tmEnt.Rotate(_owner.Rotation);
			tmEnt.Translate(_owner.Position);
			
			Point2d pt2 = tmEnt.Transform(pt);
			return _owner.HitTest(pt2, Flipped);
		}
		
	}
}
