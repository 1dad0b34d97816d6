/*
 * Describes one pattern replacement: old and new pattern plus old-to-new maps of nests and copies,
 * with a reversal for undo.
 */
using Quaneren.Core.Nesting;

using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core
{
	public class ReplacePatternChanges
	{
		#region Properties
		public Pattern OldPattern { get; }
		public Pattern NewPattern { get; }
		public Dictionary<Nest, Nest> Nests { get; } = new Dictionary<Nest, Nest>();
		public Dictionary<Nesting.Pattern.Copy, Nesting.Pattern.Copy> Copies { get; } = new Dictionary<Nesting.Pattern.Copy, Nesting.Pattern.Copy>();
		#endregion

		#region Constructors
		public ReplacePatternChanges()
		{
		}

		public ReplacePatternChanges(Pattern oldPattern, Pattern newPattern)
		{
			OldPattern = oldPattern;
			NewPattern = newPattern;
		}
		#endregion

		/// <summary>
		/// Swaps the two patterns and inverts both maps; where several keys share a value, the last
		/// one enumerated wins.
		/// </summary>
		public ReplacePatternChanges ReverseChanges()
		{
			var c = new ReplacePatternChanges(NewPattern, OldPattern);

			foreach(var kvp in Nests)
			{
				c.Nests[kvp.Value] = kvp.Key;
			}
			foreach(var kvp in Copies)
			{
				c.Copies[kvp.Value] = kvp.Key;
			}

			return c;
		}

		/// <summary>
		/// False only when both patterns are null and both maps are empty, as after the
		/// parameterless constructor.
		/// </summary>
		public bool HasChanges { get { return OldPattern != null || NewPattern != null || Nests.Any() || Copies.Any(); } }
	}
}
