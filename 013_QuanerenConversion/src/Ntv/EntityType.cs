/*
 * Kinds of drawing entity, with Undefined as the last member.
 */
namespace Quaneren.Conversion.Ntv
{
	public enum EntityType
	{
		Arc,
		Bezier,
		Circle,
		Line,
		Point,
		Rectangle,
		Polyline,
		Spline,
		Text,
		Undefined
	}
}
