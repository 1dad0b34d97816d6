/*
 * Carries the inputs for removing entity visuals, with the same fields and null checks as
 * AddVisualsParameter. Only the entity collection may be null.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Parameters
{
	public class RemoveVisualsParameter
	{
		public RemoveVisualsParameter(EntityVisualDataSource dataSource, IReadOnlyCollection<Entity> entities, EntityVisualDictionary entityVisuals, EntityVisualSourceDictionary pathVisuals,
			EntityVisualSourceDictionary perimeterVisuals)
		{
			DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			// Entities is stored as given, without a null check.
			Entities = entities;
			// A new EntityVisualDictionary is built from the argument; path and perimeter visuals
			// are kept in read-only form.
			EntityVisuals = new EntityVisualDictionary(entityVisuals ?? throw new ArgumentNullException(nameof(entityVisuals)), true);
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
