/*
 * Two operators whose Description text reads ElementType where the member names read EntityType.
 */
using System.ComponentModel;

namespace Quaneren.Presentation.Core.PatternEditing.Search {
	public enum MutualityOperator {
		[Description("ToolAndElementType")]
		ToolAndEntityType,
		[Description("ToolOrElementType")]
		ToolOrEntityType
	}
}
