/*
 * Carries a group replacement: the old and new groups, fill-color settings, and the pattern
 * changes and old-to-new pattern map that callers set later.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Project
{
	internal class ReplaceGroupData
	{
		public ReplaceGroupData(ReadOnlyCollection<Group> oldGroups, ReadOnlyCollection<Group> newGroups, IFillColorSettings settings)
		{
			OldGroups = oldGroups;
			NewGroups = newGroups;
			Settings = settings;
		}

		public IFillColorSettings Settings { get; }

		public ReadOnlyCollection<Group> OldGroups { get; }

		public ReadOnlyCollection<Group> NewGroups { get; }

		public ReplacePatternChanges Changes { get; set; }

		public Dictionary<Pattern, Pattern> Patterns { get; set; }

		/// <summary>
		/// Builds a new-to-old map by swapping each entry of Patterns. Patterns must already be
		/// set, and two keys that share a value make Dictionary.Add throw.
		/// </summary>
		public Dictionary<Pattern, Pattern> ReversePatternChanges()
		{
			Dictionary<Pattern, Pattern> reversed = new Dictionary<Pattern, Pattern>();

			foreach (var entry in Patterns)
			{ reversed.Add(entry.Value, entry.Key); }

			return reversed;
		}
	}
}
