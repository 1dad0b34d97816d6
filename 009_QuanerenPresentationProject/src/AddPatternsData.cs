/*
 * Immutable bundle of the patterns and groups to add, plus a selection flag, for the add-patterns
 * step.
 */
using Quaneren.Core;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Project
{
	internal class AddPatternsData
	{
		public AddPatternsData(ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> groups, bool isSelected)
		{
			Patterns = patterns;
			// A null groups argument becomes an empty collection, so Groups is never null;
			// Patterns is stored as given.
			Groups = groups ?? new ReadOnlyCollection<Group>(new Group[0]);
			IsSelected = isSelected;
		}

		public ReadOnlyCollection<Pattern> Patterns { get; }

		public ReadOnlyCollection<Group> Groups { get; }

		public bool IsSelected { get; }
	}
}
