using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Parameters
{
	/// <summary>
	/// Used to rebuild the presentation of a visual item.
	/// </summary>
	public class RebuildVisualPreviewParameter : CreateVisualPreviewParameter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RebuildVisualPreviewParameter"/> class with the specified values
		/// to create a new <see cref="RebuildVisualPreviewParameter"/> instance.
		/// </summary>
		/// <param name="dataSource">An <see cref="EntityVisualDataSource"/> instance to use for updating the appearance of <see cref="RectangleEntity"/>s.</param>
		/// <param name="entity">An <see cref="Entity"/> instance to create visuals for.</param>
		/// <param name="buildOptions">A combination of <see cref="EntityVisualBuildOptions"/> values describing all entity
		/// visual items to be built.</param>
		/// <param name="resetSnapController">If the snap controller must be reset.</param>
		/// <param name="enableBitmapMode">If the bitmap mode must be enabled.</param>
		/// <param name="opacity">A value between 0.0 and 1.0 inclusive describing the opacity.</param>
		/// <param name="isSelected">Is entity selected.</param>
		public RebuildVisualPreviewParameter(EntityVisualDataSource dataSource, Entity entity, EntityVisualBuildOptions buildOptions = EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.SnapPoints, bool resetSnapController = true, bool enableBitmapMode = true, float opacity = 1f, bool isSelected = true)
			: base(dataSource, entity, buildOptions, resetSnapController, enableBitmapMode, opacity, isSelected)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RebuildVisualPreviewParameter"/> class with the specified values
		/// to create a new <see cref="RebuildVisualPreviewParameter"/> instance.
		/// </summary>
		/// <param name="dataSource">An <see cref="EntityVisualDataSource"/> instance to use for updating the appearance of <see cref="RectangleEntity"/>s.</param>
		/// <param name="entities">An <see cref="Entity"/> instance to create visuals for.</param>
		/// <param name="buildOptions">A combination of <see cref="EntityVisualBuildOptions"/> values describing all entity
		/// visual items to be built.</param>
		/// <param name="resetSnapController">If the snap controller must be reset.</param>
		/// <param name="enableBitmapMode">If the bitmap mode must be enabled.</param>
		/// <param name="opacity">A value between 0.0 and 1.0 inclusive describing the opacity.</param>
		/// <param name="isSelected">Is entity selected.</param>
		public RebuildVisualPreviewParameter(EntityVisualDataSource dataSource, IEnumerable<Entity> entities, EntityVisualBuildOptions buildOptions = EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.SnapPoints, bool resetSnapController = true, bool enableBitmapMode = true, float opacity = 1f, bool isSelected = true)
			: base(dataSource, entities, buildOptions, resetSnapController, enableBitmapMode, opacity, isSelected)
		{
		}
	}
}
