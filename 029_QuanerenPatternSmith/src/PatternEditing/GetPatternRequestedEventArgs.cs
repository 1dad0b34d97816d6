/*
 * Carries a pattern id to handlers, which set Result to the matching pattern.
 */
using System;
using Quaneren.Core;

namespace Quaneren.PatternSmith.PatternEditing
{
	public class GetPatternRequestedEventArgs : EventArgs
	{
		public GetPatternRequestedEventArgs(Guid patternId)
		{
			PatternId = patternId;
		}

		public Guid PatternId { get; }
		public Pattern Result { get; set; }
	}
}
