/*
 * Holds the options for creating evenly spaced notches as one immutable value. The constructor
 * copies each of its fourteen arguments into a matching get-only property, with no checks or
 * conversions.
 */
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class EvenlySpacedNotchProperties
	{
		/// <summary>
		/// Distances and spacings arrive as raw strings, each paired with its own DistanceUnits
		/// value, so both halves of a pair must be passed together. Null or empty strings are
		/// stored as given.
		/// </summary>
		public EvenlySpacedNotchProperties( double length, bool isStartAndEndSame, EvenlySpacedNotchCreationMode mode, int count, string distanceFromStart, DistanceUnits distanceFromStartUnits, string distanceFromEnd, DistanceUnits distanceFromEndUnits, Placement from, bool isBothDirections, string positionString, DistanceUnits positionUnits, string everyString, DistanceUnits everyUnits )
		{
			Length = length;
			IsStartAndEndSame = isStartAndEndSame;
			Mode = mode;
			Count = count;
			DistanceFromStart = distanceFromStart;
			DistanceFromStartUnits = distanceFromStartUnits;
			DistanceFromEnd = distanceFromEnd;
			DistanceFromEndUnits = distanceFromEndUnits;
			From = from;
			IsBothDirections = isBothDirections;
			PositionString = positionString;
			PositionUnits = positionUnits;
			EveryString = everyString;
			EveryUnits = everyUnits;
		}

		/// <summary>
		/// No property can change once the object is built, so a different set of options needs a
		/// new instance.
		/// </summary>
		public double Length { get; }
		public bool IsStartAndEndSame { get; }
		public EvenlySpacedNotchCreationMode Mode { get; }
		public int Count { get; }
		public string DistanceFromStart { get; }
		public DistanceUnits DistanceFromStartUnits { get; }
		public string DistanceFromEnd { get; }
		public DistanceUnits DistanceFromEndUnits { get; }
		public Placement From { get; }
		public bool IsBothDirections { get; }
		public string PositionString { get; }
		public DistanceUnits PositionUnits { get; }
		public string EveryString { get; }
		public DistanceUnits EveryUnits { get; }
	}
}
