/*
 * Marks a tool that raises CloseRequested with CloseToolEventArgs.
 */
using System;

namespace Quaneren.Presentation.Core.PatternEditing.Tools {
	public interface IClosableTool {
		event EventHandler<CloseToolEventArgs> CloseRequested;
	}
}
