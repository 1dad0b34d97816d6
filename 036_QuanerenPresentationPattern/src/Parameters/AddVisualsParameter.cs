/*
 * Carries the inputs for adding entity visuals: the data source, the entities to add, and the
 * entity, path and perimeter visual dictionaries. Every argument except the entities throws
 * ArgumentNullException when null.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;

namespace Quaneren.Presentation.Pattern.Parameters
{
	public class AddVisualsParameter
	{
		public AddVisualsParameter(EntityVisualDataSource dataSource, IReadOnlyCollection<Entity> entities, EntityVisualDictionary entityVisuals, EntityVisualSourceDictionary pathVisuals,
			EntityVisualSourceDictionary perimeterVisuals)
		{
			DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			// Entities is stored as given and may be null.
			Entities = entities;
			// A new EntityVisualDictionary is built from the argument, so this holds a different
			// instance from the caller's.
			EntityVisuals = new EntityVisualDictionary(entityVisuals ?? throw new ArgumentNullException(nameof(entityVisuals)), true);
			// The null-conditional lets a null argument reach the throw instead of calling
			// ToReadOnly.
			PathVisuals = pathVisuals?.ToReadOnly() ?? throw new ArgumentNullException(nameof(pathVisuals));
			PerimeterVisuals = perimeterVisuals?.ToReadOnly() ?? throw new ArgumentNullException(nameof(perimeterVisuals));
		}

		public EntityVisualDataSource DataSource { get; }
		public IReadOnlyCollection<Entity> Entities { get; }
		public EntityVisualDictionary EntityVisuals { get; }
		public EntityVisualSourceReadOnlyDictionary PathVisuals { get; }
		public EntityVisualSourceReadOnlyDictionary PerimeterVisuals { get; }
	}
}
