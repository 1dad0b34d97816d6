/*
 * Carries the id of the pattern to replace, the replacement pattern and the undo-redo operation
 * report, all fixed at construction.
 */
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.PatternSmith.PatternEditing
{
	public class ReplacePatternEventArgs : EventArgs
	{
		public ReplacePatternEventArgs(Guid patternId, Pattern pattern, OperationReport report)
		{
			PatternId = patternId;
			Pattern = pattern;
			Report = report;
		}

		public Guid PatternId { get; }
		public Pattern Pattern { get; }
		public OperationReport Report { get; }
	}
}
