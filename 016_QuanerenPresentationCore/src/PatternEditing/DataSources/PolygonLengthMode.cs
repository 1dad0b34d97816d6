/*
 * Lists three ways a polygon length is taken: side, center-to-side, center-to-point.
 */
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources {
	[Obfuscation(Exclude = true)]
	public enum PolygonLengthMode {
		SideLength,
		CenterToSide,
		CenterToPoint
	}
}
