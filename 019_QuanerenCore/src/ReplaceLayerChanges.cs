/*
 * Records old-to-new pattern pairs of a layer replacement together with the nest and copy changes,
 * and builds the inverse for undoing it.
 */
using Quaneren.Core.Nesting;

using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core
{
	public class ReplaceLayerChanges
	{
		public ReplaceLayerChanges(Dictionary<Pattern, Pattern> patterns, ReplacePatternChanges changes)
		{
			// Copies the dictionary, so later edits to the caller's instance are not seen here.
			Patterns = patterns.ToDictionary(c => c.Key, c => c.Value);
			NestsAndCopies = changes;
		}

		public Dictionary<Pattern, Pattern> Patterns { get; }

		public ReplacePatternChanges NestsAndCopies { get; }

		public ReplaceLayerChanges ReverseChanges()
		{
			var patterns = new Dictionary<Pattern, Pattern>();

			foreach (var kvp in Patterns)
			{
				patterns[kvp.Value] = kvp.Key;
			}

			return new ReplaceLayerChanges(patterns, NestsAndCopies.ReverseChanges());
		}
	}
}
