/*
 * Holds the visual dictionaries used to clear visuals. All three arguments must be non-null; the
 * entities go into a new EntityVisualDictionary, while paths and perimeter are held in their
 * read-only form.
 */
using System;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Parameters
{
	public class ClearVisualsParameter
	{
		public ClearVisualsParameter(EntityVisualDictionary entities, EntityVisualSourceDictionary paths, EntityVisualSourceDictionary perimeter)
		{
			Entities = new EntityVisualDictionary(entities ?? throw new ArgumentNullException(nameof(entities)), true);
			Paths = paths?.ToReadOnly() ?? throw new ArgumentNullException(nameof(paths));
			Perimeter = perimeter?.ToReadOnly() ?? throw new ArgumentNullException(nameof(perimeter));
		}

		public EntityVisualDictionary Entities { get; }

		public EntityVisualSourceReadOnlyDictionary Paths { get; }

		public EntityVisualSourceReadOnlyDictionary Perimeter { get; }
	}
}
