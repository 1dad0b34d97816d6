/*
 * Delegate that receives an operation with its old and new patterns and returns a
 * ReplaceOperation.
 */
using Quaneren.Core;

namespace Quaneren.Presentation.Core.PatternEditing.UndoRedo {
	public delegate ReplaceOperation ReplaceFunction(ReplaceOperation operation, Pattern oldItem, Pattern newItem);
}
