/*
 * Describes a pattern replacement as old and new patterns, their groups, a resource-generation
 * setting and optional changes, and can produce the inverse replacement for undo.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Rendering;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Project
{
	public class ReplacePatternsData
	{
		public List<Group> OldPatternGroups { get; private set; } = new List<Group>();

		public List<Group> NewPatternGroups { get; private set; } = new List<Group>();

		public ReplacePatternsData(ReadOnlyCollection<Pattern> oldPatterns, ReadOnlyCollection<Pattern> newPatterns, GeometryResourceGeneration resourceGeneration)
		{
			OldPatterns = oldPatterns;

			NewPatterns = newPatterns;

			ResourceGeneration = resourceGeneration;
		}

		public ReplacePatternChanges Changes { get; set; }

		public ReadOnlyCollection<Pattern> OldPatterns { get; }

		public ReadOnlyCollection<Pattern> NewPatterns { get; }

		public GeometryResourceGeneration ResourceGeneration { get; }

		/// <summary>
		/// Swaps the old and new patterns and the old and new group lists, and reverses Changes
		/// when it is set (otherwise null). The group lists and ResourceGeneration are shared with
		/// this instance, not copied.
		/// </summary>
		public ReplacePatternsData ReverseChanges()
		{
			return new ReplacePatternsData(NewPatterns, OldPatterns, ResourceGeneration)
				{ OldPatternGroups = NewPatternGroups, NewPatternGroups = OldPatternGroups, Changes = Changes?.ReverseChanges()};
		}
	}
}
