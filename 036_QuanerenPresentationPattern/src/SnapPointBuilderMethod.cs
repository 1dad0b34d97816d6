/*
 * Declares a delegate that yields snap points for a visual builder, or null.
 */
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern
{
	public delegate IEnumerable<SnapPoint>? SnapPointBuilderMethod(EntityVisualBuilder visualBuilder);
}
