using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Parameters
{
	/// <summary>
	/// Used to create a new presentation of a visual item.
	/// </summary>
	public class CreateVisualPreviewParameter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CreateVisualPreviewParameter"/> class with the specified values
		/// to create a new <see cref="CreateVisualPreviewParameter"/> instance.
		/// </summary>
		/// <param name="dataSource">An <see cref="EntityVisualDataSource"/> instance to use for updating the appearance of <see cref="RectangleEntity"/>s.</param>
		/// <param name="entity">An <see cref="Entity"/> instance to create visuals for.</param>
		/// <param name="buildOptions">A combination of <see cref="EntityVisualBuildOptions"/> values describing all entity
		/// visual items to be built.</param>
		/// <param name="resetSnapController">If the snap controller must be reset.</param>
		/// <param name="enableBitmapMode">If the bitmap mode must be enabled.</param>
		/// <param name="opacity">A value between 0.0 and 1.0 inclusive describing the opacity.</param>
		/// <param name="isSelected">Is entity selected.</param>
		public CreateVisualPreviewParameter(EntityVisualDataSource dataSource, Entity entity, EntityVisualBuildOptions buildOptions = EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.SnapPoints, bool resetSnapController = true, bool enableBitmapMode = true, float opacity = 1f, bool isSelected = true)
		{
			DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			// A single entity becomes a one-element read-only list, so receivers treat one entity
			// and many entities the same way. A null entity throws.
			Entities = new[] {entity ?? throw new ArgumentNullException(nameof(entity))}.ToList().AsReadOnly();
			BuildOptions = buildOptions;
			ResetSnapController = resetSnapController;
			EnableBitmapMode = enableBitmapMode;
			// Stored as given with no clamping, so a value outside 0.0 to 1.0 passes through
			// unchanged.
			Opacity = opacity;
			IsSelected = isSelected;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="CreateVisualPreviewParameter"/> class with the specified values
		/// to create a new <see cref="CreateVisualPreviewParameter"/> instance.
		/// </summary>
		/// <param name="dataSource">An <see cref="EntityVisualDataSource"/> instance to use for updating the appearance of <see cref="RectangleEntity"/>s.</param>
		/// <param name="entities">An <see cref="Entity"/> instances to create visuals for.</param>
		/// <param name="buildOptions">A combination of <see cref="EntityVisualBuildOptions"/> values describing all entity
		/// visual items to be built.</param>
		/// <param name="resetSnapController">If the snap controller must be reset.</param>
		/// <param name="enableBitmapMode">If the bitmap mode must be enabled.</param>
		/// <param name="opacity">A value between 0.0 and 1.0 inclusive describing the opacity.</param>
		/// <param name="isSelected">Is entity selected.</param>
		public CreateVisualPreviewParameter(EntityVisualDataSource dataSource, IEnumerable<Entity> entities, EntityVisualBuildOptions buildOptions = EntityVisualBuildOptions.GeometryPoints, bool resetSnapController = true, bool enableBitmapMode = true, float opacity = 1f, bool isSelected = true)
		{
			DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			// Unlike the single-entity form, there is no explicit null check here. A null sequence
			// throws from ToList, and null items are kept. The default build options here are
			// GeometryPoints only, without SnapPoints. RebuildVisualPreviewParameter passes both
			// flags explicitly.
			Entities = entities.ToList().AsReadOnly();
			BuildOptions = buildOptions;
			ResetSnapController = resetSnapController;
			EnableBitmapMode = enableBitmapMode;
			Opacity = opacity;
			IsSelected = isSelected;
		}

		public EntityVisualDataSource DataSource { get; }

		/// <summary>
		/// Both constructors set this to a fresh read-only list, so it is never null.
		/// </summary>
		public ReadOnlyCollection<Entity> Entities { get; }

		public EntityVisualBuildOptions BuildOptions { get; }

		public bool ResetSnapController { get; }

		public bool EnableBitmapMode { get; }

		public float Opacity { get; }

		public bool IsSelected { get; }
	}
}
