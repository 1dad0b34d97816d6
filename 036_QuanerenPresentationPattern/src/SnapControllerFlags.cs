/*
 * Defines snap controller options as single-bit flags that combine with bitwise OR; None sets no
 * bit.
 */
using System;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	[Flags]
	public enum SnapControllerFlags
	{
		None,
		HideInteractivePointsOutsideShowDistance = 0x1 << 0,
		IgnoreSnappingDistanceToleranceCheck = 0x1 << 1
	}
}
