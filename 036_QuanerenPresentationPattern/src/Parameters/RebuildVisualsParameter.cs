using System;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Parameters
{
	/// <summary>
	/// Used to rebuild the complete presentation of entity visual items.
	/// </summary>
	public class RebuildVisualsParameter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RebuildVisualsParameter"/> class with the specified values to create a new <see cref="RebuildVisualsParameter"/> instance.
		/// </summary>
		/// <param name="dataSource">An <see cref="EntityVisualDataSource"/> instance to use for updating the appearance of <see cref="RectangleEntity"/>s.</param>
		/// <param name="entities">An <see cref="EntityVisualDictionary"/> instance to update the presentation of the entities.</param>
		/// <param name="paths">An <see cref="EntityVisualSourceDictionary"/> instance to update the presentation of the paths.</param>
		/// <param name="perimeter">An <see cref="EntityVisualSourceDictionary"/> instance to update the presentation of the perimeters.</param>
		/// <param name="zoomAll">To zoom all.</param>
		public RebuildVisualsParameter(EntityVisualDataSource dataSource, EntityVisualDictionary entities, EntityVisualSourceDictionary paths, EntityVisualSourceDictionary perimeter, bool zoomAll)
		{
			DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			// Entities go into a new dictionary built from the argument, while paths and perimeter
			// are held only through ToReadOnly views.
			Entities = new EntityVisualDictionary(entities ?? throw new ArgumentNullException(nameof(entities)), true);
			// With a null dictionary, ?. yields null, which falls through to the throw. A missing
			// argument therefore fails here, not later in the renderer.
			Paths = paths?.ToReadOnly() ?? throw new ArgumentNullException(nameof(paths));
			Perimeter = perimeter?.ToReadOnly() ?? throw new ArgumentNullException(nameof(perimeter));
			// The only argument stored without a check, since a bool cannot be null.
			ZoomAll = zoomAll;
		}

		public EntityVisualDataSource DataSource { get; }

		public EntityVisualDictionary Entities { get; }

		public EntityVisualSourceReadOnlyDictionary Paths { get; }

		public EntityVisualSourceReadOnlyDictionary Perimeter { get; }

		public bool ZoomAll { get; }
	}
}
