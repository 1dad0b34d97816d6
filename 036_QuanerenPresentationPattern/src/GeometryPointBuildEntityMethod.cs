using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Provides the calculation method to use for building a transformation <see cref="Entity" /> from another <see cref="Entity" />
	/// and a <see cref="Point2d" />.
	/// </summary>
	public delegate Entity GeometryPointBuildEntityMethod(GeometryPointMutationSource source, Point2d point);
}
