/*
 * Models a notch placed on a continuous entity and treats it as a value: every With method, Clone,
 * Scale, OnOtherSide and the move and rotate helpers build a new Notch through the full
 * constructor, which normalises width and execution style. GetNotchPrimitives turns the notch into
 * line primitives in a local frame, moves them onto the parent with the parent's transform, then
 * trims or extends the V and Castle arms against the seam entity. Placement and distance units
 * decide how a distance is converted when a notch is moved, rotated, scaled or checked against arc
 * length. Static XML elements and a lazily cached style-to-process map sit alongside two equality
 * checks that use different tolerances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Entities.Notches
{
  /// <summary>
  /// Serializable data-contract entity whose properties have private setters, so changes go through
  /// the With methods, each of which returns a new instance.
  /// </summary>
  [Serializable]
  [DataContract( Namespace = "http://quaneren.com/xml/entities" )]
  [Obfuscation( Exclude = true )]
  public sealed class Notch : DynamicEntity, IEquatable<Notch>
  {
    #region Static Immutables

    /// <summary>
    /// Backing cache for CompatibilityMap; it stays null until the getter first runs.
    /// </summary>
    private static Dictionary<Style, List<ProcessType>> _compatibilityMap;

    #endregion

    #region Constants

    /// <summary>
    /// DataMember Order values fix the serialized order: Layer, Style, Depth, Width, Position,
    /// ExecutionStyle.
    /// </summary>
    [DataMember( Order = 0 )]
    public Layer Layer { get; private set; }

    /// <summary>
    /// Like every With method here, this calls the full constructor, so a zero width on a non-Slit
    /// notch is replaced and the execution style rules run again.
    /// </summary>
    public Notch WithLayer( Layer layer )
    {
      return new Notch( layer, Style, Depth, Width, Position, ExecutionStyle );
    }

    [DataMember( Order = 10 )]
    public Style Style { get; private set; }

    public Notch WithStyle( Style style )
    {
      return new Notch( Layer, style, Depth, Width, Position, ExecutionStyle );
    }

    [DataMember( Order = 20 )]
    public PositiveDouble Depth { get; private set; }

    public Notch WithDepth( PositiveDouble depth )
    {
      return new Notch( Layer, Style, depth, Width, Position, ExecutionStyle );
    }

    [DataMember( Order = 30 )]
    public NonnegativeDouble Width { get; private set; }

    public Notch WithWidth( NonnegativeDouble width )
    {
      return new Notch( Layer, Style, Depth, width, Position, ExecutionStyle );
    }

    /// <summary>
    /// Expression-bodied, so each read returns a fresh Position: distance 0 from the start, native
    /// units, internal side.
    /// </summary>
    public static Position PositionDefault => new Position( 0, Placement.Start, DistanceUnits.Native, Side.Internal );

    [DataMember( Order = 40 )]
    public Position Position { get; private set; }

    public Notch WithPosition( Position position )
    {
      return new Notch( Layer, Style, Depth, Width, position, ExecutionStyle );
    }

    /// <summary>
    /// Pairs the side with its usual execution style, External to Inline and Internal to Discrete;
    /// the constructor still turns an Inline T notch back into Discrete.
    /// </summary>
    public Notch WithSide( Side side )
    {
      var position = Position.WithSide( side );
      var executionStyle = ( side == Side.External
        ? ExecutionStyle.Inline
        : ExecutionStyle.Discrete );
      return new Notch( Layer, Style, Depth, Width, position, executionStyle );
    }

    /// <summary>
    /// Turns a distance measured from the entity start into this notch's own placement and units.
    /// Example with arc length 10 and distanceFromStart 7: Start gives 7, Middle gives 7 - 5 = 2,
    /// End gives 10 - 7 = 3; Fractional then turns 2 into 0.2 and Percentage turns it into 20.
    /// </summary>
    public Notch WithNewDistanceFromStart( double distanceFromStart, ContinuousEntity entity )
    {
      var arcLength = entity.GetArcLength();

      double newDistance;
      switch( Position.Placement )
      {
        case Placement.Start:
          newDistance = distanceFromStart;
          break;
        case Placement.Middle:
          // Middle placement measures from the midpoint, so points before the middle come out
          // negative.
          newDistance = distanceFromStart - arcLength / 2;
          break;
        case Placement.End:
          newDistance = arcLength - distanceFromStart;
          break;
        default:
          throw new ArgumentOutOfRangeException( "Placement", $"Unknown value for Placement: {Position.Placement}" );
      }
      switch( Position.DistanceUnits )
      {
        case DistanceUnits.Fractional:
          newDistance /= arcLength;
          // The goto makes the converted value fall through to the shared Position construction.
          goto case DistanceUnits.Native;
        case DistanceUnits.Percentage:
          newDistance = ( newDistance / arcLength ) * 100;
          goto case DistanceUnits.Native;
        case DistanceUnits.Native:
          var position = new Position( newDistance, Position.Placement, Position.DistanceUnits, Position.Side, arcLength );
          return WithPosition( position );
        default:
          throw new ArgumentOutOfRangeException( "DistanceUnits", $"Unknown value for DistanceUnits: {Position.DistanceUnits}" );
      }
    }

    /// <summary>
    /// Only V and Castle notches may switch sides; any other style returns this same instance
    /// unchanged.
    /// </summary>
    public Notch OnOtherSide()
    {
      if( !CanBeExternal() )
      {
        return this;
      }
      var otherSide = Position.OtherSide( Position.Side );
      // The execution style is set again after the side changes, so the result follows the new
      // side.
      var executionStyle = otherSide == Side.External ? ExecutionStyle.Inline : ExecutionStyle.Discrete;
      return WithPosition( Position.WithSide( otherSide ) ).WithExecutionStyle( executionStyle );
    }

    [DataMember( Order = 50 )]
    public ExecutionStyle ExecutionStyle { get; private set; }

    public Notch WithExecutionStyle( ExecutionStyle executionStyle )
    {
      return new Notch( Layer, Style, Depth, Width, Position, executionStyle );
    }

    /// <summary>
    /// The constructor still returns Inline when Position.Side is External, so this yields a
    /// discrete notch only for internal-side notches.
    /// </summary>
    public Notch ForceDiscrete()
    {
      return WithExecutionStyle( ExecutionStyle.Discrete );
    }

    /// <summary>
    /// Rebuilds through the constructor, so the copy gets the same normalisation as any new notch.
    /// </summary>
    public Notch Clone()
    {
      return new Notch( Layer, Style, Depth, Width, Position, ExecutionStyle );
    }

    /// <summary>
    /// Position.ReversePosition does the whole conversion; only the position changes, not the side
    /// or style.
    /// </summary>
    public Notch ReverseNotch( double entityLength )
    {
      var reversedPosition = Position.ReversePosition( entityLength );
      return WithPosition( reversedPosition );
    }

    #endregion

    #region Construction

    /// <summary>
    /// Parameterless constructor leaves every property at its default, including a null Layer and
    /// Position.
    /// </summary>
    public Notch()
    {
    }

    public Notch( Layer layer, Style style, PositiveDouble depth, NonnegativeDouble width, Position position,
      ExecutionStyle executionStyle = ExecutionStyle.Discrete )
    {
      // A non-Slit notch with width zero or less gets a fixed default width; a Slit keeps its
      // width, even zero, because it has no width (see HasWidth).
      Width = style != Style.Slit && width <= 0.0 ? new NonnegativeDouble( 0.0195, 0.00001 ) : width;
      // Execution style rules: an Inline request is kept except for T notches, which become
      // Discrete; any other request becomes Inline when the side is External and is kept as given
      // on the internal side.
      if( executionStyle == ExecutionStyle.Inline )
      {
        if( style == Style.T )
        {
          ExecutionStyle = ExecutionStyle.Discrete;
          //force back to a discrete notch for T-Notches, since they do not support inline
          //There might be an upstream reason why you're trying to make a T-Notch inline. if there is
          //try to iron that problem out if possible before overriding to be discrete
        }
        else
        {
          //Explicitly Set the execution style
          ExecutionStyle = executionStyle;
        }
      }
      //set execution style based on side and any explicit execution style condition
      else
        ExecutionStyle = position.Side == Side.External
          ? ExecutionStyle.Inline
          : executionStyle;

      Layer = layer;
      Style = style;

      Depth = depth;
      Position = position;
    }

    #endregion Construction

    #region Behaviors
    /// <summary>
    /// Builds the notch as line primitives in a local frame where x runs along the depth and y
    /// across the width, centred on the origin, and then transforms them onto the parent. Returns
    /// an empty list for a null parent or an unknown style.
    /// </summary>
    public IEnumerable<NotchPrimitive> GetNotchPrimitives( ContinuousEntity parent )
    {
      var notchPrimitives = new List<NotchPrimitive>();
      if( null == parent )
      {
        return notchPrimitives;
      }

      //get notch geometry
      switch( Style )
      {
        // Castle uses two slanted sides, from (Depth, ±Width/4) to (0, ±Width/2), plus a connector
        // between their start points; the third constructor point depends on the side.
        case Style.Castle:

          var castleFuturePoint1 = new Point2d((double) Depth, (double) Width / 4);
          var castleFuturePoint2 = new Point2d(0, (double) Width / 2);

          var castleFuturePoint1OrStart = Position.Side == Side.External
            ? new Point2d( castleFuturePoint2.X, castleFuturePoint2.Y )
            : new Point2d( castleFuturePoint1.X, castleFuturePoint1.Y );
          var castleInnerSegment = (NotchPrimitive)new NotchPrimitive( Layer, parent.SecondaryLayers, castleFuturePoint1, castleFuturePoint2, castleFuturePoint1OrStart, this, parent )
            .WithToeExtension( (double)Depth );

          var castleInnerSegment2 = new Point2d( (double) Depth, -(double) Width / 4 );
          var castleInnerSegment3 = new Point2d(0, -(double) Width / 2);

          var castleInnerSegment2OrStart = Position.Side == Side.External
            ? new Point2d( castleInnerSegment3.X, castleInnerSegment3.Y )
            : new Point2d( castleInnerSegment2.X, castleInnerSegment2.Y );
          var castleInnerSegment4 = (NotchPrimitive)new NotchPrimitive( Layer, parent.SecondaryLayers, castleInnerSegment2, castleInnerSegment3, castleInnerSegment2OrStart, this, parent )
            .WithToeExtension( (double)Depth );

          // Adding in the order side, connector, side keeps the two sides at index 0 and Count -
          // 1, which the trimming step below relies on.
          notchPrimitives.Add( castleInnerSegment );
          // The connector runs between the Start points of the two sides as they are after
          // WithToeExtension.
          notchPrimitives.Add( new NotchPrimitive( Layer, parent.SecondaryLayers, castleInnerSegment.Start, castleInnerSegment4.Start, castleFuturePoint1, this, parent ) );
          notchPrimitives.Add( castleInnerSegment4 );
          break;

        case Style.Slit:
          //rules:
          //slit notches are always straight into the fabric
          var slitSegmentEnd = new Point2d( (double) Depth, 0 );
          // The slit is a single segment from the depth point (Depth, 0) back to the origin.
          var slitSegmentEnd2 = new Point2d( 0, 0 );
          var slitSegmentSOrE = new Point2d( slitSegmentEnd.X, slitSegmentEnd.Y );

          var slitSegmentMidline = new NotchPrimitive( Layer, parent.SecondaryLayers, slitSegmentEnd, slitSegmentEnd2, slitSegmentSOrE, this, parent );

          notchPrimitives.Add( slitSegmentMidline );
          break;

        // T builds a stem from (Depth, 0) to the origin and a crossbar at x = Depth that spans
        // Width, from +Width/2 to -Width/2.
        case Style.T:
          var tSegmentMidline = new Point2d( (double) Depth, 0 );
          var interiorMidline = new Point2d( 0, 0 );

          var tSegmentMidlineSOrE = new Point2d( tSegmentMidline.X, tSegmentMidline.Y );
          var notch1 = new NotchPrimitive( Layer, parent.SecondaryLayers, tSegmentMidline, interiorMidline, tSegmentMidlineSOrE, this, parent );

          var tSegment1 = new Point2d( (double) Depth, (double) Width / 2 );
          var tSegment2 = new Point2d( (double) Depth, - (double) Width / 2 );

          var tSegment1OrStart = new Point2d( tSegment1.X, tSegment1.Y );
          var notch2 = new NotchPrimitive( Layer, parent.SecondaryLayers, tSegment1, tSegment2, tSegment1OrStart, this, parent );

          notchPrimitives.Add( notch1 );
          notchPrimitives.Add( notch2 );
          break;

        // V builds two arms from the head (Depth, 0) out to (0, ±Width/2); both arms take the same
        // head point as their third argument.
        case Style.V:
          var head = new Point2d((double)Depth, 0);
          var notch2V = new Point2d(0, (double) Width / 2);

          var notch1StartOrEnd = new Point2d( head );

          var notchSegment1V = (NotchPrimitive)( new NotchPrimitive( Layer, parent.SecondaryLayers, head, notch2V, notch1StartOrEnd, this, parent ) ).WithToeExtension( (double)Depth );

          var headTail = new Point2d((double) Depth, 0);
          var notch4 = new Point2d(0, -(double) Width / 2);

          var notchSegment4 = (NotchPrimitive)new NotchPrimitive( Layer, parent.SecondaryLayers, headTail, notch4, notch1StartOrEnd, this, parent )
            .WithToeExtension( (double)Depth );
          notchPrimitives.Add( notchSegment1V );
          notchPrimitives.Add( notchSegment4 );
          break;

        default:
          return notchPrimitives;
      }
      //applying transforms: transform each point to desired location on parent entity
      var transform = parent.GetPosition( this );
      foreach( var notchSegment in notchPrimitives )
      {
        notchSegment.Transform( transform );
      }

      //handle extensions
      if( Style == Style.V || Style == Style.Castle )
      {
        var containingEntity = parent.GetSeamEntity();
        var v1 = notchPrimitives[ 0 ];
        var v2 = notchPrimitives[ notchPrimitives.Count - 1 ];

        var v1Intersections = v1.GetIntersectionPoints( containingEntity, 0.011 ).ToList();
        if( v1Intersections.Any() )
        {
          //notch intersects the exterior boundary, therefore trim the end to be on the edge
          notchPrimitives[ 0 ] = v1.WithTrimmedEnd( v1Intersections.ClosestPoint( v1.Start ) );
        }
        else
        {
          //did not intersect the exterior boundary, therefore extend the end to originate from the exterior boundary 
          notchPrimitives[ 0 ] = (NotchPrimitive)v1.WithToeExtension( - (double) Depth );
        }

        // The second arm gets the same treatment as the first, at index Count - 1.
        var v2Intersections = v2.GetIntersectionPoints( containingEntity, 0.011 ).ToList();
        if( v2Intersections.Any() )
        {
          //notch intersects the exterior boundary, therefore trim the end to be on the edge
          notchPrimitives[ notchPrimitives.Count - 1 ] = v2.WithTrimmedEnd( v2Intersections.ClosestPoint( v2.Start ) );
        }
        else
        {
          //did not intersect the exterior boundary, therefore extend the end to originate from the exterior boundary 
          notchPrimitives[ notchPrimitives.Count - 1 ] = (NotchPrimitive)v2.WithToeExtension( - (double) Depth );
        }
      }
      return notchPrimitives;
    }

    /// <summary>
    /// ValidateNotches uses this as a filter, so only native-unit notches have their distance
    /// checked.
    /// </summary>
    private static bool IsNotchNativeUnits(Notch notch)
    {
      return notch.Position.DistanceUnits == DistanceUnits.Native;
    }

    /// <summary>
    /// Strict comparison: a distance equal to the length is valid, and negative distances are never
    /// flagged here.
    /// </summary>
    private static bool IsNotchDistanceInvalid(Notch notch, double length)
    {
      return notch.Position.Distance > length;
    }

    /// <summary>
    /// Drops native-unit notches that lie past the arc length. Example: with length 10, a native
    /// notch at 12 is removed, while one at 10, or one in fractional units, is kept. Any
    /// non-continuous entity, or one with no dynamic entities or no bad notches, is returned as the
    /// same instance.
    /// </summary>
    public static Entity ValidateNotches( Entity entity )
    {
      if(!(entity is ContinuousEntity continuousEntity))
      {
        return entity;
      }

      if( 0 == continuousEntity.DynamicEntities.Count )
      {
        return entity;
      }
      var length = continuousEntity.GetArcLength();
      var badNotches = continuousEntity.DynamicEntities.Where(de=>de is Notch).Cast<Notch>()
        .Where(IsNotchNativeUnits).Where(n => IsNotchDistanceInvalid(n, length)).ToList();

      if( 0 == badNotches.Count )
      {
        return entity;
      }

      // Except keeps every other dynamic entity, notch or not.
      var remainingEntities = continuousEntity.DynamicEntities.Except( badNotches );
      return continuousEntity.With( dynamicEntities: remainingEntities.ToList().AsReadOnly() );
    }

    /// <summary>
    /// V and Castle notches qualify when inline, on the external side, or forced inline by options;
    /// a Slit qualifies only when inline or forced; a T never qualifies. An unknown style throws.
    /// </summary>
    public override bool IsPathEligible( PerimeterPathOptions perimeterPathOptions )
    {
      switch( Style )
      {
        //these v and castle notches are included if they are on the internal and options permit their inclusion               
        case Style.V:
        case Style.Castle:
          return ExecutionStyle == ExecutionStyle.Inline || Position.Side == Side.External || perimeterPathOptions.ForceNotchesInline;
        case Style.Slit:
          return ExecutionStyle == ExecutionStyle.Inline || perimeterPathOptions.ForceNotchesInline;
        case Style.T:
          return false;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public bool HasWidth => Style != Style.Slit;

    /// <summary>
    /// A scale factor of zero or less returns an unscaled copy. Only native distances are scaled,
    /// since fractional and percentage distances are relative. Example: factor 2 turns depth 0.5
    /// into 1.0 and a native distance of 3 into 6.
    /// </summary>
    public override DynamicEntity Scale( double scaleFactor )
    {
      if( scaleFactor <= 0 )
      {
        return Clone();
      }

      var resultPosition = Position.DistanceUnits != DistanceUnits.Native ? Position : Position.WithDistance( Position.Distance * scaleFactor );
      var resultDepth = (double) Depth * scaleFactor;
      // A Slit keeps its width unscaled because HasWidth is false for it.
      var resultWith = HasWidth ? ( (double) Width * scaleFactor ) : (double) Width;

      return new Notch( Layer, Style, new PositiveDouble( resultDepth ), new NonnegativeDouble( resultWith, 0.00001 ), resultPosition, ExecutionStyle );
    }

    /// <summary>
    /// Checks whether the notch should allow being moved to the external side
    /// </summary>
    /// <returns>false if the notch should not be made external, otherwise true if ok to move</returns>
    public bool CanBeExternal()
    {
      return Style == Style.V || Style == Style.Castle;
    }

    #endregion

    #region Operators and Comparers

    /// <summary>
    /// Compares Layer by Id, Style, Width and Depth within 0.00001, and Position field by field.
    /// Unlike Equals, it ignores ExecutionStyle.
    /// </summary>
    public static bool operator ==( Notch n1, Notch n2 )
    {
      if( n1.References( n2 ) )
      {
        return true;
      }
      // The object casts skip this overloaded operator and avoid recursion.
      if( (object) n1 == null )
      {
        return false;
      }
      if( (object) n2 == null )
      {
        return false;
      }
      const double positionDelta = .00001;
      const double notchDelta = .00001;
      var styleSideEqual = n1.Layer.Id == n2.Layer.Id
                           && n1.Style == n2.Style;

      var dimensionsEqual = Math.Abs( n1.Width - n2.Width ) < notchDelta &&
                            Math.Abs( n1.Depth - n2.Depth ) < notchDelta;

      var positionEquals = Math.Abs( n1.Position.Distance - n2.Position.Distance ) < positionDelta &&
        n1.Position.DistanceUnits == n2.Position.DistanceUnits &&
        n1.Position.Placement == n2.Position.Placement && n1.Position.Side == n2.Position.Side;
      
      return styleSideEqual && dimensionsEqual && positionEquals;
    }

    public static bool operator !=( Notch n1, Notch n2 )
    {
      // Defined as the exact negation of ==, so the two always agree.
      return !( n1 == n2 );
    }

    /// <summary>
    /// Uses a looser 0.01 tolerance for Depth and Width, compares Layer and Position through
    /// Equals, and includes ExecutionStyle, so it can disagree with ==.
    /// </summary>
    public bool Equals( Notch other )
    {
      if( (object) other == null )
      {
        return false;
      }
      if( ReferenceEquals( this, other ) )
      {
        return true;
      }
      return Equals( Layer, other.Layer )
        && Style == other.Style
        && Math.Abs( Depth - other.Depth ) < 0.01
        && Math.Abs( Width - other.Width ) < 0.01
        && Equals( Position, other.Position )
        && ExecutionStyle == other.ExecutionStyle;
    }

    public override bool Equals( object obj )
    {
      if( null == obj )
      {
        return false;
      }

      if( ReferenceEquals( this, obj ) )
      {
        return true;
      }
      // Any non-Notch object is unequal; a Notch goes to the typed Equals.
      if( obj is Notch n )
      {
        return Equals( n );
      }
      return false;
    }

    public override int GetHashCode()
    {
      // Combines the fields with the 397 multiplier and XOR; unchecked lets the multiplication
      // wrap around on overflow instead of throwing.
      unchecked
      {
        var hashCode = ( Layer != null ? Layer.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( int ) Style;
        hashCode = ( hashCode * 397 ) ^ Depth.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ Width.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ ( Position != null ? Position.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( int ) ExecutionStyle;
        return hashCode;
      }
    }


    /// <summary>
    /// get the fractional locations of the start and the end of this notch on the entity
    /// </summary>
    public List<double> FractionalPathLocation( double entityLength, PerimeterPathOptions perimeterPathOptions )
    {
      // Expects a positive entityLength, which is the divisor for the half-width offset. Example:
      // fractional location 0.5, width 0.2, length 10 gives offset 0.01, so the results are 0.49
      // and 0.51; a notch that is not path-eligible returns just 0.5.
      var results = new List<double>();

      var startResult = Position.FractionalLocation( entityLength );

      if( IsPathEligible( perimeterPathOptions ) )
      {
        var offset = ( (double) Width / 2 ) / entityLength;
        results.Add( startResult - offset );
        results.Add( startResult + offset );
      }
      else
      {
        results.Add( startResult );
      }

      return results;
    }

    #endregion

    /// <summary>
    /// Moves the notch around a closed circle by an angle in radians; a clockwise circle flips the
    /// sign. The angle becomes a share of one full turn, measured in the notch's own units.
    /// </summary>
    public Notch RotateNotchOnCircle( double deltaAngle, double circumference, bool clockwiseCircle )
    {
      if( clockwiseCircle )
      {
        deltaAngle = -deltaAngle;
      }

      //Rotate the notch to use the specified units
      double maximumDistance;
      switch( Position.DistanceUnits )
      {
        case DistanceUnits.Native:
          maximumDistance = circumference;
          break;
        case DistanceUnits.Fractional:
          maximumDistance = 1;
          break;
        case DistanceUnits.Percentage:
          maximumDistance = 100;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      // Example: in Fractional units an angle of π/2 is 0.25; with distance 0.9 the sum 1.15
      // becomes 0.15 after the modulo.
      var deltaPosition = ( deltaAngle / ( 2 * Math.PI ) ) * maximumDistance;
      // C# % keeps the sign of the left operand, so a negative sum stays negative here and is
      // brought into range below.
      var notchPosition = ( Position.Distance + deltaPosition ) % maximumDistance;

      switch( Position.Placement )
      {
        // Start and End positions are brought into 0 to maximum. Example: 0.1 - 0.25 = -0.15
        // becomes 0.85.
        case Placement.Start:
        case Placement.End:
          if( notchPosition > maximumDistance )
          {
            notchPosition -= maximumDistance;
          }
          else if( notchPosition < 0 )
          {
            notchPosition += maximumDistance;
          }
          break;
        // Middle positions are measured from the midpoint and are kept within ±maximum/2. Example:
        // circumference 10, distance 4 plus 3 gives 7, which becomes -3.
        case Placement.Middle:
          if( notchPosition > maximumDistance / 2 )
          {
            notchPosition -= maximumDistance;
          }
          else if( notchPosition < -maximumDistance / 2 )
          {
            notchPosition += maximumDistance;
          }
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      var position = new Position( notchPosition, Position.Placement, Position.DistanceUnits, Position.Side );
      return WithPosition( position );
    }

    #region XML Constants

    /// <summary>
    /// Each element pairs an XML name and a default with a version-1 reader and builder; the Layer
    /// default is null, supplied by a lambda.
    /// </summary>
    public static readonly AtomicElement<Layer> LayerElement = new AtomicElement<Layer>( "Layer", () => null,
      new AtomicVersion<Layer>( 1, NotchXmlConstants.V0001.Layer,
        LayerXmlReader.BuildObject,
        LayerXmlBuilder.BuildElement ) );

    public static readonly Style StyleDefault = Style.V;
    public static readonly AtomicElement<Style> StyleElement = new AtomicElement<Style>( "Style", StyleDefault,
      new AtomicVersion<Style>( 1, NotchXmlConstants.V0001.Style,
        AtomicReader.ReadAsEnum<Style>,
        AtomicBuilder.BuildAsIs<Style> ) );

    public static readonly PositiveDouble DepthDefault = new PositiveDouble( 1 );
    public static readonly AtomicElement<PositiveDouble> DepthElement =
      new AtomicElement<PositiveDouble>( "Depth", DepthDefault,
        new AtomicVersion<PositiveDouble>( 1, NotchXmlConstants.V0001.Depth,
          AtomicReader.ReadAsPositiveDouble,
          AtomicBuilder.BuildAsIs ) );

    public static readonly NonnegativeDouble WidthDefault = new NonnegativeDouble( 1, 0.00001 );
    public static readonly AtomicElement<NonnegativeDouble> WidthElement =
      new AtomicElement<NonnegativeDouble>( "Width", WidthDefault,
        new AtomicVersion<NonnegativeDouble>( 1, NotchXmlConstants.V0001.Width,
          AtomicReader.ReadAsNonnegativeDouble,
          AtomicBuilder.BuildAsIs ) );

    /// <summary>
    /// PositionDefault is read once here, when the static field is set, so this element holds one
    /// shared default instance.
    /// </summary>
    public static readonly AtomicElement<Position> PositionElement = new AtomicElement<Position>( "Position", PositionDefault,
      new AtomicVersion<Position>( 1, NotchXmlConstants.V0001.Position,
        PositionXmlReader.BuildObject,
        PositionXmlBuilder.BuildElement ) );

    public static readonly ExecutionStyle ExecutionStyleDefault = ExecutionStyle.Discrete;
    public static readonly AtomicElement<ExecutionStyle> ExecutionStyleElement = new AtomicElement<ExecutionStyle>( "ExecutionStyle", ExecutionStyleDefault,
      new AtomicVersion<ExecutionStyle>( 1, NotchXmlConstants.V0001.ExecutionStyle,
        AtomicReader.ReadAsEnum<ExecutionStyle>,
        AtomicBuilder.BuildAsIs ) );
    #endregion

    #region CompatibilityMap

    /// <summary>
    /// Built on the first read and cached in the static field. Callers get the shared dictionary
    /// and lists, so any change a caller makes shows up for all later readers.
    /// </summary>
    public static Dictionary<Style, List<ProcessType>> CompatibilityMap
    {
      get
      {
        var results = _compatibilityMap;
        if( results == null )
        {
          results = new Dictionary<Style, List<ProcessType>>();

          results.Add( Style.V, new List<ProcessType>
          {
            ProcessType.Notch,
            ProcessType.Mark,
            ProcessType.Inkjet,
            ProcessType.Cut,
            ProcessType.Crease
          } );

          results.Add( Style.Slit, new List<ProcessType>
          {
            ProcessType.Notch,
            ProcessType.Mark,
            ProcessType.Inkjet,
            ProcessType.Cut
          } );

          // T notches list only Mark and Inkjet, with no Cut or Notch entry.
          results.Add( Style.T, new List<ProcessType>
          {
            ProcessType.Mark,
            ProcessType.Inkjet
          } );

          results.Add( Style.Castle, new List<ProcessType>
          {
            ProcessType.Mark,
            ProcessType.Cut,
            ProcessType.Inkjet,
            ProcessType.Crease,
            ProcessType.Notch
          } );

          _compatibilityMap = results;
        }

        return results;
      }
    }
    #endregion
  }
}
