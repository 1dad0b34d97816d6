using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Entities.Notches
{
    /// <summary>
    /// Represents a position along an entity.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/entities"), Serializable, Obfuscation(Exclude = true)]
    public sealed class Position
    {
        public static readonly Placement PlacementDefault = Placement.Start;

        public static readonly AtomicElement<Placement> PlacementElement =
            new AtomicElement<Placement>(
                "Placement",
                PlacementDefault,
                new AtomicVersion<Placement>(
                    1,
                    PositionXmlConstants.V0001.Placement,
                    AtomicReader.ReadAsEnum<Placement>,
                    AtomicBuilder.BuildAsIs<Placement>));

        public static readonly double DistanceDefault = 0;

        public static readonly AtomicElement<double> DistanceElement =
            new AtomicElement<double>(
                "Distance",
                DistanceDefault,
                new AtomicVersion<double>(
                    1,
                    PositionXmlConstants.V0001.Distance,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs<double>));

        public static readonly DistanceUnits DistanceUnitsDefault = DistanceUnits.Native;

        public static readonly AtomicElement<DistanceUnits> DistanceUnitsElement =
            new AtomicElement<DistanceUnits>(
                "DistanceUnits",
                DistanceUnitsDefault,
                new AtomicVersion<DistanceUnits>(
                    1,
                    PositionXmlConstants.V0001.DistanceUnits,
                    AtomicReader.ReadAsEnum<DistanceUnits>,
                    AtomicBuilder.BuildAsIs<DistanceUnits>));

        public static readonly Side SideDefault = Side.Internal;

        public static readonly AtomicElement<Side> SideElement =
            new AtomicElement<Side>(
                "Side",
                SideDefault,
                new AtomicVersion<Side>(
                    1,
                    PositionXmlConstants.V0001.Side,
                    AtomicReader.ReadAsEnum<Side>,
                    AtomicBuilder.BuildAsIs<Side>));

        /// <summary>
        /// A simple constructor.
        /// </summary>
        public Position()
        {}

        /// <summary>
        /// The placement reference of the notch position. This indicates whether we measure the position from the Start,
        /// Middle, or End of the entity.
        /// </summary>
        [DataMember]
        public Placement Placement { get; private set; }

        /// <returns>A clone of this instance, but with a new <see cref="Placement"/>.</returns>
        public Position WithPlacement(Placement placement)
        {
            return new Position(Distance, placement, DistanceUnits, Side);
        }

        public static Side OtherSide(Side side)
        {
            return side == Side.External ? Side.Internal : Side.External;
        }

        public Side OtherSide()
        {
            return OtherSide(Side);
        }

        /// <summary>
        /// Distance from the placement reference. This depends on <see cref="Placement"/>. The positive direction
        /// is always in the direction from Start to End. Sometimes, making the distance negative can be enough
        /// to fully specify the location again.
        /// </summary>
        [DataMember]
        public double Distance { get; private set; }

        /// <returns>A clone of this instance, but with a new <see cref="Distance"/>.</returns>
        public Position WithDistance(double distance)
        {
            return new Position(distance, Placement, DistanceUnits, Side);
        }

        /// <summary>
        /// The units of the distance value. For example, native means that the distance is in normal entity distance
        /// units. Fractional means that 0.5 would mean 50%.
        /// </summary>
        [DataMember]
        public DistanceUnits DistanceUnits { get; private set; }

        /// <returns>A clone of this instance, but with a new <see cref="DistanceUnits"/>.</returns>
        public Position WithDistanceUnits(DistanceUnits distanceUnits)
        {
            return new Position(Distance, Placement, distanceUnits, Side);
        }

        /// <summary>
        /// Describes which side of the entity this notch gets placed on. Note, this is the side of the path being
        /// followed, and not the side of the underlying piece being cut. Cutting paths are always just outside of
        /// the underlying piece being cut. This concept matters when we refer to internal and external notches.
        /// Internal notches are placed on the Internal side of a cutting path. External notches are placed on the
        /// External side of a cutting path.
        /// </summary>
        [DataMember]
        public Side Side { get; private set; }

        /// <returns>A clone of this instance, but with a new <see cref="Side"/>.</returns>
        public Position WithSide(Side side)
        {
            return new Position(Distance, Placement, DistanceUnits, side);
        }

        /// <summary>
        /// Constructs a new line position.
        /// </summary>
        /// <param name="placement">Position placement.</param>
        /// <param name="distance">Position distance.</param>
        /// <param name="distanceUnits">Position distance units.</param>
        /// <param name="side">Cutting path side on which the notch is placed.</param>
        /// <param name="entityLength">
        /// Whole arc length of the entity to which the notch is attached. If non-negative, limits the distance value
        /// to be within the entity.
        /// </param>
        public Position(double distance, Placement placement = Placement.Start, DistanceUnits distanceUnits = DistanceUnits.Native, Side side = Side.Internal, double entityLength = -1)
        {
            // Out-of-range distances are clamped, not rejected, so a caller never gets an
            // exception for a too-large or negative distance; only an unknown placement or unit
            // throws.
            switch (distanceUnits)
            {
                // Middle is measured from the midpoint, so it is clamped to -0.5..0.5; Start and
                // End are clamped to 0..1.
                case DistanceUnits.Fractional:
                    double fractionalMin = placement == Placement.Middle ? -0.5 : 0;
                    if (distance < fractionalMin) distance = fractionalMin;
                    if (distance > fractionalMin + 1) distance = fractionalMin + 1;
                    break;
                case DistanceUnits.Percentage:
                    switch (placement)
                    {
                        // Middle is measured from the midpoint, so only half the entity lies on
                        // either side: -50..50 percent.
                        case Placement.Middle:
                            if (distance < -50) distance = -50;
                            if (distance > 50) distance = 50;
                            break;
                        case Placement.Start:
                        case Placement.End:
                            if (distance < 0) distance = 0;
                            if (distance > 100) distance = 100;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(placement), placement, null);
                    }
                    break;
                case DistanceUnits.Native:
                    // A non-positive entity length means "unknown": Start and End distances are
                    // only kept non-negative, and Middle is left unclamped.
                    if (entityLength <= 0)
                    {
                        if (placement == Placement.Start || placement == Placement.End)
                        {
                            if (distance < 0)
                                distance = 0;
                        }
                    }
                    else
                    {
                        switch (placement)
                        {
                            case Placement.Start:
                            case Placement.End:
                                distance = distance <= 0 ? 0 : distance > entityLength ? entityLength : distance;
                                break;
                            case Placement.Middle:
                                // For example, with entityLength 10, a Middle distance of -7
                                // becomes -5 and 8 becomes 5.
                                distance = distance <= -entityLength / 2 ? -entityLength / 2 : distance > entityLength / 2 ? entityLength / 2 : distance;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException(nameof(placement), placement, null);
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(distanceUnits), distanceUnits, null);
            }

            Distance = distance;
            DistanceUnits = distanceUnits;
            Placement = placement;
            Side = side;
        }

        /// <summary>
        /// Mirrors this position for an entity whose direction is reversed, converting the distance
        /// to native length from the new start and then rebuilding it in the same units.
        /// </summary>
        public Position ReversePosition(double entityLength)
        {
            // ReSharper disable AssignmentIsFullyDiscarded
            double reverseDistance = 0;
            switch (Placement)
            {
                case Placement.Start:
                    switch (DistanceUnits)
                    {
                        case DistanceUnits.Fractional:
                            // For example, Fractional 0.25 on length 8 gives 2 from the old start,
                            // which is 6 from the new start.
                            reverseDistance = entityLength - Distance * entityLength;
                            break;
                        case DistanceUnits.Native:
                            reverseDistance = entityLength - Distance;
                            break;
                        case DistanceUnits.Percentage:
                            reverseDistance = entityLength - Distance / 100 * entityLength;
                            break;
                    }

                    break;
                case Placement.Middle:
                    switch (DistanceUnits)
                    {
                        case DistanceUnits.Fractional:
                            reverseDistance = entityLength - (entityLength / 2 + Distance * entityLength);
                            break;
                        case DistanceUnits.Native:
                            reverseDistance = entityLength - (entityLength / 2 + Distance);
                            break;
                        case DistanceUnits.Percentage:
                            // Percentage is taken of the whole length here, as is Fractional at
                            // Middle.
                            reverseDistance = entityLength - (entityLength / 2 + Distance / 100 * entityLength);
                            break;
                    }

                    break;
                case Placement.End:
                    switch (DistanceUnits)
                    {
                        case DistanceUnits.Fractional:
                            reverseDistance = Distance * entityLength;
                            break;
                        case DistanceUnits.Native:
                            reverseDistance = Distance;
                            break;
                        case DistanceUnits.Percentage:
                            reverseDistance = Distance / 100 * entityLength;
                            break;
                    }

                    break;
            }
            // ReSharper restore AssignmentIsFullyDiscarded

            return ReversePosition(
                new PositiveDouble(entityLength),
                reverseDistance > 0
                    ? new NonnegativeDouble(reverseDistance)
                    : new NonnegativeDouble(0.001));
        }

        /// <summary>
        /// Start becomes End and End stays on the new-start distance with Start placement, so the
        /// mirrored point is reached from the opposite end.
        /// </summary>
        private Position ReversePosition(PositiveDouble entityArcLength, NonnegativeDouble distanceFromNewStart)
        {
            Placement newPlacement = Placement.Start;
            double newDistance = distanceFromNewStart;

            switch (Placement)
            {
                case Placement.Start:
                    newPlacement = Placement.End;
                    newDistance = entityArcLength - (double)distanceFromNewStart;
                    break;
                case Placement.Middle:
                    newPlacement = Placement.Middle;
                    // For example, 3 from the new start on length 10 gives Middle -2.
                    newDistance = distanceFromNewStart - (double)entityArcLength / 2;
                    break;
                case Placement.End:
                    break;
            }

            switch (DistanceUnits)
            {
                case DistanceUnits.Native:
                    break;
                case DistanceUnits.Fractional:
                    newDistance /= entityArcLength;
                    break;
                case DistanceUnits.Percentage:
                    newDistance = newDistance / entityArcLength * 100;
                    break;
            }

            return new Position(newDistance, newPlacement, DistanceUnits, Side);
        }

        /// <summary>
        /// Re-anchors a distance from the start to whichever reference lies closest: first third to
        /// Start, the open middle third to Middle, the last third to End.
        /// </summary>
        public Position MinimumPosition(PositiveDouble entityArcLength, NonnegativeDouble distanceFromStart)
        {
            double oneThird = (double) entityArcLength / 3;
            Placement newPlacement = Placement.Start;
            double newDistance = distanceFromStart;

            // The open interval excludes both thirds' boundaries; exactly two thirds falls into
            // the closed End check below, and exactly one third stays at Start.
            if ((new OpenBInterval<double>(oneThird, oneThird * 2)).Contains(distanceFromStart))
            {
                newPlacement = Placement.Middle;
                newDistance = distanceFromStart - (double)entityArcLength / 2;
            }

            if ((new ClosedInterval<double>(oneThird * 2, entityArcLength)).Contains(distanceFromStart))
            {
                newPlacement = Placement.End;
                // For example, length 9 and 7 from the start gives End with distance 2.
                newDistance = entityArcLength - distanceFromStart;
            }

            switch (DistanceUnits)
            {
                case DistanceUnits.Native:
                    break;
                case DistanceUnits.Fractional:
                    newDistance /= entityArcLength;
                    break;
                case DistanceUnits.Percentage:
                    newDistance = newDistance / entityArcLength * 100;
                    break;
            }

            return new Position(newDistance, newPlacement, DistanceUnits, Side);
        }

        /// <summary>
        /// Computes the fractional location of this position with respect to the provided line.
        /// </summary>
        public double FractionalLocation(double entityLength)
        {
            // Could simplify this, but I feel that this style is clearer.
            double unpositionedFractionalDistance;
            switch (DistanceUnits)
            {
                case DistanceUnits.Native:
                    unpositionedFractionalDistance = Distance / entityLength;
                    break;
                case DistanceUnits.Fractional:
                    unpositionedFractionalDistance = Distance;
                    break;
                case DistanceUnits.Percentage:
                    unpositionedFractionalDistance = Distance / 100;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            double finalFractionalDistance;
            switch (Placement)
            {
                case Placement.Start:
                    finalFractionalDistance = unpositionedFractionalDistance;
                    break;
                case Placement.Middle:
                    // Middle offsets are relative to 0.5, so -0.1 maps to 0.4.
                    finalFractionalDistance = unpositionedFractionalDistance + 0.5;
                    break;
                case Placement.End:
                    finalFractionalDistance = 1 - unpositionedFractionalDistance;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return finalFractionalDistance;
        }
    }
}
