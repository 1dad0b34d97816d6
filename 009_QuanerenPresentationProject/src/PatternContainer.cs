/*
 * Bundles a set of patterns with their copy containers and groups. The constructor stores the
 * three read-only collections exactly as passed, with no copying and no null checks.
 */
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project
{
	internal class PatternContainer
	{
		public PatternContainer( ReadOnlyCollection< Pattern > patterns, ReadOnlyCollection< CopyContainer > copyContainers,
			ReadOnlyCollection< Group > groups )
		{
			Patterns = patterns;
			CopyContainers = copyContainers;
			Groups = groups;
		}

		public ReadOnlyCollection< Pattern > Patterns { get; }
		public ReadOnlyCollection< CopyContainer > CopyContainers { get; }
		public ReadOnlyCollection< Group > Groups { get; }
	}
}
