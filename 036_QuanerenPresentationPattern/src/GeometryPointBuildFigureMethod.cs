using Quaneren.Core.Geometry;
using SharpDX.Direct2D1;
using Geometry = SharpDX.Direct2D1.Geometry;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Provides the calculation method to use for building a transformation <see cref="Geometry" /> from another
	/// <see cref="Geometry" /> and a <see cref="Point2d" />.
	/// </summary>
	public delegate Geometry GeometryPointBuildFigureMethod(GeometryPointMutationSource source, Point2d point);
}
