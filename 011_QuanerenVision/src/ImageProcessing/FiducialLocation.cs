using System;
using System.Diagnostics;
using Quaneren.Core.Geometry;

namespace Quaneren.Vision.ImageProcessing;

[DebuggerDisplay( "{DebuggerDisplay,nq}" )]
public partial struct FiducialLocation
{
	/// <summary>
	/// Gets a invalid location representation.
	/// </summary>
	public static FiducialLocation InvalidLocation => new( Point2d.InvalidPoint, false, null );

	/// <summary>
	/// Initializes an instance of FiducialLocation; without an original location the location
	/// itself is kept as the original.
	/// </summary>
	public FiducialLocation( Point2d location, bool isMasterFid = false, Point2d? originalLocation = null )
	{
		Location = location;
		IsMaster = isMasterFid;
		OriginalLocation = originalLocation ?? location;
	}

	/// <summary>
	/// Contains the location this fiducial points to.
	/// </summary>
	public Point2d Location { get; }

	/// <summary>
	/// Unlike Location, this value takes no part in equality or hashing.
	/// </summary>
	public Point2d OriginalLocation { get; }

	/// <summary>
	/// If true, this location belongs to the master fiducial.
	/// </summary>
	public bool IsMaster { get; }

	#region Equatable Implementation

	/// <inheritdoc />
	public override bool Equals( object obj )
	{
		// Comparing with any other type throws instead of returning false.
		if ( obj is not FiducialLocation fl )
			throw new ArgumentException( $"A {nameof(FiducialLocation)} can only be compared with another {nameof(FiducialLocation)}." );

		return Equals( Location, fl.Location ) &&
			   Equals( IsMaster, fl.IsMaster );
	}

	/// <inheritdoc />
	public override int GetHashCode()
	{
		return Location.GetHashCode() ^
			   ( IsMaster ? 1 : 0 );
	}

	/// <summary>
	/// This calls the object overload, so each comparison boxes both values.
	/// </summary>
	public static bool operator ==( FiducialLocation a, FiducialLocation b ) => Equals( a, b );

	public static bool operator !=( FiducialLocation a, FiducialLocation b ) => !( a == b );

	#endregion
}
