using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Collections.Generic;
using static Quaneren.Core.Geometry.BezierGroup2d;
using System.Collections.ObjectModel;

namespace Quaneren.Core.Geometry
{
	/// <summary>
	/// A curve through the given points, stored as cubic Bezier segments that share end points: the
	/// first point, then c0, c1 and the next through point for each segment. So n segments hold 3n
	/// + 1 Bezier control points, and through point i is Bezier control point 3i.
	/// </summary>
	[Serializable]
	[Obfuscation( Exclude = true )]
	[DataContract( Name = "Spline", Namespace = "http://quaneren.com/xml/geometry" )]
	public class Spline2d : BezierGroup2d
	{
		private readonly bool _isClosed;

		public Spline2d( IEnumerable<Point2d> points, bool isClosed = false ) // takes the points and creates splines between them
		{
			var pointsList = points as List<Point2d> ?? points.ToList();

			// At least three points are required, since CalcBeziers returns null for two or fewer.
			// Repeated points still count toward the three.
			if( pointsList.Count < 3 ) {
				throw new ArgumentException( "Not enough distinct points to make a spline." );
			}

			_isClosed = isClosed;
			LoadSplineBeziers( pointsList.AsReadOnly() );
		}

		public Spline2d( BezierGroup2d curve, bool isClosed ) : this( isClosed )
		{
			// These control points are taken as Bezier control points as they stand; no fitting is
			// done.
			SetFromPoints( curve.ControlPoints );
		}

		//Copy method
		public Spline2d( Spline2d spline ) : this( spline.IsClosed )
		{
			// Copies the full Bezier list, because ControlPoints would give only every third
			// point.
			SetFromPoints( spline.BezierControlPoints );
		}

		public Spline2d( IEnumerable<Bezier2d> beziers, bool isClosed ) : this( isClosed )
		{
			SetFromPoints( beziers.BezierControlPoints() );
		}

		//This constructor is used only by the private functions inside the Spline2d class!
		private Spline2d( bool isClosed ) // doesn't take the points, it sets them afterwards in the function(s) where it is used...
		{
			_isClosed = isClosed;
			_curves = new List<Curve2d>();
		}

		private static Spline2d SplineFromBezierPoints( IEnumerable<Point2d> bezierControlPoints, bool isClosed )
		{
			var finalResult = new Spline2d( isClosed );
			finalResult.SetFromPoints( bezierControlPoints );
			return finalResult;
		}

		/// <summary>
		/// New copy.
		/// </summary>
		/// <returns></returns>
		public override Curve2d Clone()
		{
			return SplineFromBezierPoints( BezierControlPoints, _isClosed );
		}

		/// <summary>
		/// Reversing the whole list also reverses each segment while shared end points stay shared:
		/// p0 c0 c1 p1 becomes p1 c1 c0 p0.
		/// </summary>
		public override Curve2d Reverse()
		{
			// Here we need to reverse all of the bezier control points
			return SplineFromBezierPoints( BezierControlPoints.Reverse(), IsClosed );
		}

		/// <summary>
		/// Creates a new spline with the specified transform applied to all the curve control points.
		/// <para>If the specified transform cannot directly create a curve of the same type (e.g. a shear output from a line)
		/// then this implementation will instead return the closest approximation, usually by creating nurb or spline approximations.</para>
		/// </summary>
		/// <param name="tm">The transform.</param>
		public override TransformResult Transform( ITransform2d tm )
		{
			// Under a shear, the result stays closed only if its start and end are within 0.001.
			// Other transforms keep the closed flag as it is.
			if( tm.IsShearTransform()) {
				var transformedCurves = BuildTransformedCurves( _curves, tm );

				var transformedCurvesList = transformedCurves as IList<Curve2d> ?? transformedCurves.ToList();
				return new TransformResult( true, 
					new Spline2d(
						transformedCurvesList.Cast<Bezier2d>(),
						IsClosed && ( transformedCurvesList.First().Start.DistanceTo( transformedCurvesList.Last().End ) < 0.001 ) )
				);
			} else {
				var result = SplineFromBezierPoints( BuildTransformedCurves( _curves, tm ).Cast<Bezier2d>().BezierControlPoints(), _isClosed );
				return new TransformResult( true, result );
			}
		}

		private void LoadSplineBeziers( IReadOnlyList<Point2d> pts )
		{
			IEnumerable<Point2d> resultPointList = CalcBeziers( pts );
			if( resultPointList == null ) {
				return;
			}
			SetFromPoints( resultPointList );
		}

		/// <summary>
		/// Gets the number of control points for this item.  Control points may not include all points in the shape depending on the shape geometry.
		/// </summary>
		/// <returns></returns>
		public override int GetControlPointCount()
		{
			// number of control points is number of curves plus one, three control points for one bezier
			return _curves.Count + 1;
		}
		/// <summary>
		/// Gets the control point with the specified index.
		/// </summary>
		/// <param name="i">The index into the control point list.</param>
		/// <returns></returns>
		public override Point2d GetControlPoint( int i )
		{
			// control point step by three
			return base.GetControlPoint( i * 3 );
		}

		/// <summary>
		/// Moves through point i (Bezier point 3i), then refits the whole spline, so neighbouring
		/// segments change too. ToList reads the lazy ControlPoints before SetFromPoints replaces
		/// the curves.
		/// </summary>
		public override void SetControlPoint( int i, Point2d pt )
		{
			// step by three to account for the lines between
			base.SetControlPoint( i * 3, pt );
			// rebuild the bezier
			LoadSplineBeziers( ControlPoints.ToList() );
			InvalidateControlPoints( GeometryInvalidateCause.Full );
		}

		internal override void SetStartAngle( double angle )
		{
			throw new NotImplementedException( "SetStartAngle cannot be called on splines." );
		}

		internal override void SetEndAngle( double angle )
		{
			throw new NotImplementedException( "SetEndAngle cannot be called on splines." );
		}

		/// <summary>
		/// Gets all the control points for this shape (not nurbs control points). Some control points may overlap.
		/// </summary>
		public override IEnumerable<Point2d> ControlPoints {
			get {
				for( int i = 0; i < GetControlPointCount(); i++ ) {
					yield return GetControlPoint( i );
				}
			}
		}

		public IEnumerable<Point2d> BezierControlPoints => base.ControlPoints;

		/// <summary>
		/// Returns a new spline that is a simplified version of this primitive, where tightly bunched points are combined to share a single point.
		/// </summary>
		/// <param name="tolerance">The tolerance.</param>
		public Spline2d Thin( PositiveDouble tolerance )
		{
			// With fewer than two curves, this instance itself is returned, not a copy.
			if( _curves.Count < 2 ) {
				return this;
			}

			List<double> newPtSeperationList = new List<double>();
			List<double> distanceAlongSpline = new List<double>();

			double totalDistance = 0.0;

			double maxSeperationDistance = GetArcLength() * 0.2; // spacing between points should never be more than 20% of the total length...
			// if spacing between points is too large, then suddenly emptiness...

			// Find the appropriate spacing between the Spline2D points
			for( int i = 0; i < Curves.Count(); i++ ) {
				var currentCurve = (Bezier2d)_curves[ i ];
				var currentCurveLength = currentCurve.GetArcLength();

				const int segments = 10;
				for( int j = 1; j <= segments; j++ ) {

					var splineFraction = j / (double)segments;
					RoCValue roc = currentCurve.CurvaturePair( splineFraction );
					// This is the chord whose sagitta on radius R equals tolerance t: sqrt(8t(R -
					// t/2)). Example: R = 10 and t = 0.1 give sqrt(7.96), about 2.82. Samples with
					// |R| at or below t/2 are dropped.
					var ptSepFunction = ( Math.Abs( roc.RadiusOfCurvature ) - (double)tolerance / 2 ) * ( 8 * (double)tolerance );
					if( ptSepFunction > 0 ) {
						newPtSeperationList.Add( Math.Min( Math.Sqrt( ptSepFunction ), maxSeperationDistance ) );
						distanceAlongSpline.Add( totalDistance + ( splineFraction * currentCurveLength ) );
					}
				}

				totalDistance += currentCurveLength;
			}

			// Fire last point, so we don't cover the end point...
			if( newPtSeperationList.Count > 0 ) {
				newPtSeperationList.RemoveAt( newPtSeperationList.Count - 1 );
				// The last sample lies on End, which is added separately.
				distanceAlongSpline.RemoveAt( distanceAlongSpline.Count - 1 );
			}

			double adjustForConvexSection = 0;
			List<double> finalDistanceAlongSpline = new List<double>();
			int k = 0; // newPtSeperationList index

			Double currentSeperation = distanceAlongSpline.Count > 0 ? distanceAlongSpline[ 0 ] : 0;

			// Each run keeps the smallest wanted spacing it meets. If the first gap already
			// exceeds it, points are laid at that spacing; otherwise one point goes where the run
			// stood before its last gap. k-- reuses the sample that ended the run.
			while( k < newPtSeperationList.Count ) {

				Double catchupSeperation = currentSeperation;
				Double deltaDistanceAlongSpline = newPtSeperationList[ k++ ];
				Int32 numSegments = 1;

				while( catchupSeperation < deltaDistanceAlongSpline && k < newPtSeperationList.Count ) {
					deltaDistanceAlongSpline = Math.Min( deltaDistanceAlongSpline, newPtSeperationList[ k++ ] );
					currentSeperation = distanceAlongSpline[ k - 1 ] - distanceAlongSpline[ k - 2 ];
					catchupSeperation += currentSeperation;
					numSegments++;
				}
				if( k < newPtSeperationList.Count ) {
					if( numSegments == 1 ) {
						while( catchupSeperation > deltaDistanceAlongSpline ) {
							adjustForConvexSection += deltaDistanceAlongSpline;
							finalDistanceAlongSpline.Add( adjustForConvexSection );
							catchupSeperation -= deltaDistanceAlongSpline;
							currentSeperation -= deltaDistanceAlongSpline;
						}
					} else {
						adjustForConvexSection += catchupSeperation - currentSeperation;
						finalDistanceAlongSpline.Add( adjustForConvexSection );
					}
					k--;
				}
			}
			// Points within 0.0005 of the last kept point are dropped.
			List<Point2d> finalPointList = new List<Point2d>() { Start };
			Point2d lastPoint = Start;
			foreach( Double thisValue in finalDistanceAlongSpline ) {
				Point2d thisPoint = this.PointAtDistance( thisValue, /* flatness is */ 0.005 );
				if( !thisPoint.IsWithinCircle( lastPoint, 0.0005 ) ) {
					finalPointList.Add( thisPoint );
					lastPoint = thisPoint;
				}
			}
			finalPointList.Add( this.End );
			// A midpoint is added so that the constructor's three-point minimum is met.
			if( finalPointList.Count < 3 ) {
				finalPointList.Insert( 1, this.AtT( 0.5 ) );
			}
			return new Spline2d( finalPointList, IsClosed );
		}

		/// <summary>
		/// Returns a new spline with extensions in the tangential direction at the ends.
		/// </summary>
		/// <param name="heelExtension">The heel extension.</param>
		/// <param name="toeExtension">The toe extension.</param>
		public override ContinuousGeometry WithExtensions( double heelExtension, double toeExtension )
		{
			// Both end through points are replaced by points pushed out along the end tangents,
			// and the curve is refitted. The result is always open.
			List<Point2d> SplinePointList = TangentExtendEnd(
				TangentExtendStart( this.ControlPoints.ToList(), this.Start, TangentAtStart(), heelExtension ),
				this.End, TangentAtEnd(), toeExtension );
			return new Spline2d( SplinePointList, false );
		}
		/// <summary>
		/// Returns a new ContinuousShape with an extension in the tangential direction at the start.
		/// </summary>
		/// <param name="extensionLength">The heel extension length.</param>
		public override ContinuousGeometry WithHeelExtension( double extensionLength )
		{
			return new Spline2d( TangentExtendStart(ControlPoints.ToList(), this.Start, TangentAtStart(), extensionLength ), false );
		}

		/// <summary>
		/// Works on a copy of the list. The rotation by the tangent angle minus π aims the offset
		/// away from the curve, so Start itself is no longer passed through.
		/// </summary>
		private static List<Point2d> TangentExtendStart(IList<Point2d> controlPoints, Point2d start, Point2d startTangentPoint, double extensionLength)
		{
			var resultPointList = controlPoints.ToList();
			var reflectionedPoint = new Transform2d();
			reflectionedPoint.Rotate( startTangentPoint.Angle - CallabexMath.TwoPi / 2.0 );
			reflectionedPoint.Translate( start.X, start.Y );
			var extension = reflectionedPoint.Transform( new Point2d( extensionLength, 0 ) );
			// remove first control point and replace
			resultPointList.RemoveAt(0 );
			resultPointList.Insert( 0, extension );
			return resultPointList;
		}

		/// <summary>
		/// Returns a new ContinuousShape with an extension in the tangential direction at the end.
		/// </summary>
		/// <param name="extensionLength">The toe extension length.</param>
		public override ContinuousGeometry WithToeExtension( double extensionLength )
		{
			return new Spline2d( TangentExtendEnd( ControlPoints.ToList(), End, TangentAtEnd(), extensionLength ), false );
		}

		private static List<Point2d> TangentExtendEnd( IList<Point2d> controlPoints, Point2d end, Point2d endTangentPoint, double extensionLength )
		{
			var resultPointList = controlPoints.ToList();
			Transform2d reflectionedPoint = new Transform2d();
			reflectionedPoint.Rotate( endTangentPoint.Angle );
			reflectionedPoint.Translate( end.X, end.Y );
			Point2d extension = reflectionedPoint.Transform( new Point2d( extensionLength, 0 ) );
			// remove last control point and replace
			resultPointList.RemoveAt( controlPoints.Count - 1 );
			resultPointList.Add(extension);
			return resultPointList;
		}

		#region CALLABEX CALCULATIONS
		/// <summary>
		/// Gives each segment a cubic in u from 0 to 1, with h the chord length and M the second
		/// derivatives. At u = 1 the coefficients sum to the next point, so the segments join.
		/// </summary>
		private CallabexCubic2d CalcCallabexCubic( IReadOnlyList<Point2d> points, IList<Double> tValues, IReadOnlyList<Point2d> secondDerivatives )
		{
			CallabexCubic2d thisCubic = new CallabexCubic2d();
			int finishPoint = points.Count - 1;
			for( int i = 0; i < finishPoint; i++ ) {
				double thisDelta = tValues[ i + 1 ] - tValues[ i ];
				Point2d secondDerivative0 = secondDerivatives[ i ];
				Point2d secondDerivative1 = secondDerivatives[ i + 1 ];
				Point2d cubicCoefficient = ( secondDerivative1 - secondDerivative0 ) * thisDelta * thisDelta / 6;
				Point2d quadraticCoefficient = secondDerivative0 * thisDelta * thisDelta / 2;
				Point2d linearCoefficient = ( points[ i + 1 ] - points[ i ] ) - ( secondDerivative1 + secondDerivative0 * 2 ) * thisDelta * thisDelta / 6;
				Point2d constantCoefficient = points[ i ];
				thisCubic.AddSegment( cubicCoefficient, quadraticCoefficient, linearCoefficient, constantCoefficient, tValues[ i + 1 ] );
			}
			return thisCubic;
		}
		public bool IsClosed => _isClosed;

		/// <summary>
		/// Solves the tridiagonal system for second derivatives, X and Y separately. Open curves
		/// get zero second derivative at both ends. Closed curves clamp both ends to the same slope
		/// fp.
		/// </summary>
		private IReadOnlyList<Point2d> GenerateCoefficients( IReadOnlyList<Point2d> points, bool isClosed, Point2d fp, IList<double> tValues )
		{
			List<Point2d> dividers = new List<Point2d>();
			Point2d[] Dprime = new Point2d[ points.Count ];
			Point2d derivInitial, tempP;

			if( isClosed ) {
				dividers.Add( new Point2d( -0.5, -0.5 ) );
				Point2d tempDeriv = ( points[ 1 ] - points[ 0 ] );
				// also calculate the first Dprime value, as it requires fp.
				Dprime[ 0 ] = 3 / ( tValues[ 1 ] - tValues[ 0 ] ) * ( tempDeriv / ( tValues[ 1 ] - tValues[ 0 ] ) - fp );
			} else {
				// points is the array of control points, p.
				dividers.Add( Point2d.Zero );
				Dprime[ 0 ] = Point2d.Zero;
			}

			tempP = ( points[ 1 ] - points[ 0 ] );

			// set up an upside down triangle to cover all but the last row.
			// keep major variables boxed off for clarity
			int finalIndex = points.Count - 2;
			for( int i = 1; i <= finalIndex; i++ ) {
				double delta_x0 = ( tValues[ i ] - tValues[ i - 1 ] );
				double delta_x1 = ( tValues[ i + 1 ] - tValues[ i - 1 ] );
				double deltaPlus = ( tValues[ i + 1 ] - tValues[ i ] );
				double alpha = delta_x0 / delta_x1;
				Point2d temp = alpha * dividers[ i - 1 ] + new Point2d( 2, 2 );
				Point2d invTemp = new Point2d( 1 / temp.X, 1 / temp.Y );
				dividers.Add( ( alpha - 1 ) * invTemp );
				derivInitial = tempP;
				tempP = ( points[ i + 1 ] - points[ i ] );
				// A zero-length interval would divide by zero, so its right-hand side is set to
				// zero.
				if( deltaPlus.Equals( 0 ) || delta_x0.Equals( 0 ) ) {
					Dprime[ i ] = Point2d.Zero;
				} else {
					Dprime[ i ] = ( tempP / ( deltaPlus ) ) - ( derivInitial / ( delta_x0 ) );
				}
				Dprime[ i ] = ( 6 * Dprime[ i ] / delta_x1 - alpha * Dprime[ i - 1 ] ) / temp;
			}

			// calc the last row
			if( isClosed ) {
				int finalPointIndex = points.Count - 1;
				Point2d subDeriv = 3 / ( tValues[ finalPointIndex ] - tValues[ finalIndex ] ) * ( fp - tempP / ( tValues[ finalPointIndex ] - tValues[ finalIndex ] ) );
				dividers.Add( ( subDeriv - Dprime[ finalIndex ] / 2 ) / (dividers[ finalIndex ] / 2 + new Point2d( 1, 1 )) );
			} else {
				dividers.Add( Point2d.Zero );
			}

			// back substitution
			for( int i = finalIndex; i >= 0; i-- ) {
				// dividers turns from elimination multipliers into the second derivatives, working
				// from the last row back to the first.
				dividers[ i ] = dividers[ i ] * dividers[ i + 1 ] + Dprime[ i ];
			}
			return dividers.AsReadOnly();
		}
		/// <summary>
		/// tValues are cumulative chord lengths: (0,0), (3,4), (3,10) give 0, 5, 11. The natural
		/// fit is solved first, and a closed spline is then refitted.
		/// </summary>
		private List<double> CalcCallabexSpline( IReadOnlyList<Point2d> points, out IReadOnlyList<Point2d> secondDerivatives )
		{
			int numberOfPoints = points.Count - 1;
			List<double> tValues = new List<double> { 0.0 };
			double runningLength = 0.0;
			Point2d curPoint = points[ 0 ];

			foreach( var nextPoint in points.Skip(1) ) {
				runningLength += curPoint.DistanceTo( nextPoint );
				curPoint = nextPoint;
				tValues.Add( runningLength );
			}

			secondDerivatives = GenerateCoefficients( points, false, Point2d.Zero, tValues );

			if( IsClosed ) {
				double firstDelta = tValues[ 1 ] - tValues[ 0 ];
				double secondDelta = tValues[ numberOfPoints ] - tValues[ numberOfPoints - 1 ];
				// If either end chord has zero length, the closed refit is skipped and the natural
				// fit stands.
				if( firstDelta.Equals( 0 ) || secondDelta.Equals( 0 ) ) {
					return tValues;
				}

				Point2d firstDeriv = points[ 1 ] - points[ 0 ];
				Point2d secondDeriv = points[ numberOfPoints ] - points[ numberOfPoints - 1 ];
				
				// The natural fit has zero second derivative at both ends, so fp1 and fp2 are the
				// unit directions of the first and last chords.
				Point2d fp1 = firstDeriv / firstDelta - firstDelta * secondDerivatives[ 0 ] / 2;
				Point2d fp2 = secondDeriv / secondDelta - secondDelta * secondDerivatives[ numberOfPoints ] / 2;
				Point2d fp = fp1.Center( fp2 );
				secondDerivatives = GenerateCoefficients( points, true, fp, tValues );
			}
			return tValues;
		}
		/// <summary>
		/// Each cubic segment becomes a Bezier whose handles lie along the unit end tangents.
		/// </summary>
		private IEnumerable<Point2d> CalcBeziers( IReadOnlyList<Point2d> points )
		{
			List<Point2d> resultPointList = new List<Point2d>();

			if( points.Count <= 2 ) {
				return null;
			}
			// Calculate the CALLABEX Spline
			IReadOnlyList<Point2d> secondDerivatives;
			List<Double> tValues = CalcCallabexSpline( points, out secondDerivatives );

			CallabexCubic2d thisCubic = CalcCallabexCubic( points, tValues, secondDerivatives );
			// Compute the Tangent Points
			resultPointList.Add( points[ 0 ] );
			for( int i = 0; i < points.Count - 1; i++ ) { // AKA for each segment of not a closed shape...
				double thisDelta = tValues[ i + 1 ] - tValues[ i ];
				// Repeated points give zero-length segments, which produce no Bezier, so the curve
				// count can be below points - 1.
				if( thisDelta.Equals( 0.0 ) ) {
					continue;
				}
				Point2d temp0 = secondDerivatives[ i ];
				Point2d temp1 = secondDerivatives[ i + 1 ];
				Point2d deriv0 = thisCubic.dPdt( tValues[ i ] ); // AKA m0
				Point2d deriv1 = thisCubic.dPdt( tValues[ i + 1 ] ); // AKA m1
				Point2d p0 = points[ i ];
				Point2d p1 = points[ i + 1 ];

				// This is the offset of the cubic's midpoint from the chord midpoint. The Bezier
				// midpoint is the chord midpoint plus 3/8 of (alpha0*deriv0 + alpha1*deriv1), and
				// the cross products below solve for the alphas so the two midpoints match.
				Point2d temp2 = ( temp1 - temp0 ) * thisDelta * thisDelta / 48 + temp0 * thisDelta * thisDelta / 8 - ( temp1 + temp0 * 2 ) * thisDelta * thisDelta / 12;
				Point2d c0, c1;
				if( deriv0.Abs() <= 1E-10 || deriv1.Abs() <= 1E-10 ) {
					c0 = p0;
					c1 = p1;
				} else {
					deriv0 = deriv0.Unit();
					deriv1 = deriv1.Unit();

					double det0 = 3.0 * deriv0.Cross( deriv1 );
					double det1 = 3.0 * deriv1.Cross( deriv0 );
					// Near-parallel tangents, or the NaN handle lengths below, put both handles at
					// the chord midpoint, which gives a straight segment.
					if( Math.Abs( det0 ) < 1E-6 || Math.Abs( det1 ) < 1E-6 ) {
						deriv0 = ( p1 - p0 ) / 2;
						c0 = p0 + deriv0;
						deriv1 = ( p0 - p1 ) / 2;
						c1 = p1 + deriv1;
					} else {
						double alpha0 = 8.0 * temp2.Cross( deriv1 ) / det0;
						double alpha1 = 8.0 * temp2.Cross( deriv0 ) / det1;
						if( Double.IsNaN( alpha0 ) || Double.IsNaN( alpha1 ) ) {
							deriv0 = ( p1 - p0 ) / 2;
							c0 = p0 + deriv0;
							c1 = p0 + deriv0;
						} else {
							c0 = p0 + deriv0 * alpha0;
							c1 = p1 + deriv1 * alpha1;
						}
					}
				}
				resultPointList.Add( c0 );
				resultPointList.Add( c1 );
				resultPointList.Add( p1 );
			}
			return resultPointList;
		}
		#endregion

		#region Spline specific operations

		/// <summary>
		/// Pieces with three or more curves become splines again. Such a piece is closed only if
		/// this spline is closed and the piece's ends are within 0.011.
		/// </summary>
		protected override List<Curve2d> SplitCore(IEnumerable<double> tValues)
		{
			return new List<Curve2d>( base.SplitCore(tValues).Select(splitCurve => GetSplitResult(splitCurve)));
		}
		
		private Curve2d GetSplitResult(Curve2d curve)
		{
			if (curve is Bezier2d)
			{
				return curve;
			}
			var curveGroup = (BezierGroup2d)curve;

			if (curveGroup.Curves.Count() >= 3)
			{ 
				return new Spline2d(curveGroup, IsClosed && 
					curveGroup.Start.IsWithinCircle(curveGroup.End, 0.011));
			}
			return curveGroup;
		}
		#endregion

		#region Entity Generation
		public override Entity GetEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, 
			ReadOnlyCollection<DynamicEntity> dynamicEntities)
		{
			return new SplineEntity(layer, secondaryLayers, this, seam, dynamicEntities, ContinuousEntity.ExtensionStyleContainer.DefaultExtensionStyles);
		}

		#endregion


	}
}
