/*
 * Carries the data source and entity visuals for rebuilding broken perimeter visuals. Both must be
 * non-null, and the visuals are held in a new EntityVisualDictionary built from the argument.
 */
using System;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;

namespace Quaneren.Presentation.Pattern.Parameters
{
	public class RebuildBrokenPerimeterVisualParameter
	{
		public RebuildBrokenPerimeterVisualParameter(EntityVisualDataSource dataSource, EntityVisualDictionary entityVisuals)
		{
			DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			EntityVisuals = new EntityVisualDictionary(entityVisuals ?? throw new ArgumentNullException(nameof(entityVisuals)), true);
		}

		public EntityVisualDataSource DataSource { get; }
		public EntityVisualDictionary EntityVisuals { get; }
	}
}
