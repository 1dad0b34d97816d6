/*
 * Datum choices Start (0), End (1) and StartAndEnd (2), where the last names both ends.
 */
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance {
	[Obfuscation(Exclude = true)]
	public enum DatumPoint {
		Start,
		End,
		StartAndEnd
	}
}
