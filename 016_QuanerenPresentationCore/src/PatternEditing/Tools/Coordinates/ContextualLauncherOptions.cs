/*
 * Bit flags; Notch | Geometry gives 3, and None is 0.
 */
using System;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Coordinates {
	[Flags]
	public enum ContextualLauncherOptions {
		None = 0x0,
		Notch = 0x1,
		Geometry = 0x2
	}
}
