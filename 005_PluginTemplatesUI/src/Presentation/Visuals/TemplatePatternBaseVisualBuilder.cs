/*
 * Builds the shared visual state of a template pattern: its perimeter geometry and bounds, one
 * visual per drawable entity, one visual per template point, and the control visuals. Derived
 * builders call the Build methods to populate these members, or use the copy constructors, which
 * either apply an extra transform or share the source's collections. AllRenderDescriptions
 * flattens all of these into a single sequence for drawing. Dispose releases the control and
 * template point visuals after the base resources.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.TemplateEditing;
using SharpDX;
using SharpDX.Direct2D1;
using Templates.Engine;
using GeometryExtensions = Quaneren.Presentation.Core.Rendering.Extensions.GeometryExtensions;

namespace Plugin.Templates.UI.Presentation.Visuals
{
	public abstract class TemplatePatternBaseVisualBuilder : PatternBaseVisualBuilder
	{
		private const float FlatteningTolerance = 0.01f;

		protected TemplatePatternBaseVisualBuilder(IResourceLifetimeManager lifetimeManager, VisualDependencyContainer dependencyContainer, Matrix3x2 transform) 
			: base(lifetimeManager, dependencyContainer, transform) { }

		/// <summary>
		/// Produces a transformed copy: perimeter and dictionaries are rebuilt with the extra
		/// transform, and bounds are widened to the new perimeter.
		/// </summary>
		protected TemplatePatternBaseVisualBuilder(VisualDependencyContainer dependencyContainer, TemplatePatternBaseVisualBuilder visual, Matrix3x2 transform)
			: base(dependencyContainer, visual, transform)
		{
			PerimeterGeometry = GeometryExtensions.Transform(visual.PerimeterGeometry, transform);
			IncludePerimeterBounds();

			TemplatePointVisuals = new TemplatePointVisualDictionary(visual.TemplatePointVisuals, transform);
			EntityVisuals = new EntityVisualDictionary(visual.EntityVisuals, transform);
		}

		/// <summary>
		/// Shares, not copies, the three collections, so disposing either builder disposes the same
		/// ControlVisuals and TemplatePointVisuals.
		/// </summary>
		protected TemplatePatternBaseVisualBuilder(TemplatePatternBaseVisualBuilder builder) : base(builder)
		{
			ControlVisuals = builder.ControlVisuals;
			TemplatePointVisuals = builder.TemplatePointVisuals;
			EntityVisuals = builder.EntityVisuals;
		}

		/// <summary>
		/// A lazy iterator that re-reads the collections on every enumeration. It yields the
		/// pattern's own descriptions, then entities, then controls, then template points.
		/// </summary>
		public virtual IEnumerable<RenderDescription> AllRenderDescriptions
		{
			get
			{
				foreach (var description in RenderDescriptions)
				{
					yield return description;
				}

				foreach (var visual in EntityVisuals.Values)
				{
					foreach (var description in visual.RenderDescriptions)
					{
						yield return description;
					}
				}

				foreach (var description in ControlVisuals.GetAllRenderDescriptions())
				{
					yield return description;
				}

				foreach (TemplatePointVisual visual in TemplatePointVisuals.Values)
				{
					foreach (var description in visual.RenderDescriptions)
					{
						yield return description;
					}
				}
			}
		}

		public ControlVisualCollection ControlVisuals { get; protected set; }
		/// <summary>
		/// Disposes the current collection before replacing it; the builder then owns the new one.
		/// </summary>
		public void ReplaceControlVisuals(ControlVisualCollection collection)
		{
			ControlVisuals.Dispose();
			ControlVisuals = collection;
		}

		public TemplatePointVisualDictionary TemplatePointVisuals { get; protected set; }
		public EntityVisualDictionary EntityVisuals { get; protected set; }

		/// <summary>
		/// Bounds only ever grows here, by union with the perimeter.
		/// </summary>
		private void IncludePerimeterBounds()
		{
			Bounds = Bounds.Union(PerimeterGeometry);
		}

		protected override void BuildDerivedPerimeter(Quaneren.Core.Nesting.Pattern.PerimeterResult perimeterResult)
		{
			// If the first perimeter entity is a single continuous entity, geometry is built from
			// it alone; otherwise a path is built from the whole perimeter. Perimeter must not be
			// empty.
			var geometry = IsSingleContinuousEntity(perimeterResult.Perimeter[0])
							   ? GeometryBuilders.Get(perimeterResult.Perimeter[0], null, Transform)
							   : GeometryBuilders.GetPath(perimeterResult.Perimeter, Transform);
			geometry.FlatteningTolerance = FlatteningTolerance;

			PerimeterGeometry = geometry;
			IncludePerimeterBounds();
		}

		protected override void BuildBoxPerimeter()
		{
			// The box outline is built as a polyline and wrapped with the builder's Transform.
			var geometry = new TransformedGeometry(ResourceManager.Direct2DFactory, Quaneren.Presentation.Core.Rendering.Builders.PolylineBuilder.Make(GetBoxPerimeter()), Transform);
			geometry.FlatteningTolerance = FlatteningTolerance;
			PerimeterGeometry = geometry;
			IncludePerimeterBounds();
		}

		/// <summary>
		/// Rebuilds EntityVisuals from scratch. Supported composite entities use CompositeBuilders.
		/// Any other entity needs a non-null geometry, or it gets no visual at all. Seam entities
		/// stay in the dictionary but are made invisible unless showSeams is set.
		/// </summary>
		protected void BuildEntityDescriptions(Plugin.Templates.UI.TemplateEditing.IEditor editor, Quaneren.Core.Nesting.Pattern.PerimeterResult perimeterResult, TemplatePattern pattern, bool showSeams)
		{
			EntityVisuals = new EntityVisualDictionary();
			foreach (var entity in perimeterResult.AllEntities)
			{
				if (CompositeBuilders.IsSupported(entity))
				{
					EntityVisuals.Add(
						entity,
						new EntityVisual(
							editor, 
							entity,
							LifetimeManager,
							Transform,
							CompositeBuilders.Get(this, entity, TemplateRenderingZOrders.Pattern),
							ToolMap));
				}
				else
				{
					var geometry = BuildGeometry(entity, true);
					if (geometry != null)
					{
						var element = new GeometryElement(geometry, GetToolBrushIndex(entity));
						var elements = GetAlternateElements(entity);

						var description = new RenderDescription(element, elements) { ZOrder = TemplateRenderingZOrders.Pattern };

						if (!showSeams && entity.IsSeamEntity(pattern))
						{
							description.IsVisible = false;
						}

						EntityVisuals.Add(
							entity,
							new EntityVisual(editor, entity, LifetimeManager, Transform, new[] { description }, ToolMap));
					}
				}
			}
		}

		protected void BuildTemplatePoints(Plugin.Templates.UI.TemplateEditing.IEditor editor, IResourceLifetimeManager manager, Quaneren.Core.Plotting.ToolMap toolMap, TemplatePointDictionary points)
		{
			TemplatePointVisuals = new TemplatePointVisualDictionary();
			// Point visuals are offset only by the pattern Location, not by the builder's
			// Transform.
			var transform = Matrix3x2.Translation(Location.ToVector2());
			foreach (var point in (Dictionary<System.Guid, TemplatePoint>) points)
			{
				TemplatePointVisuals.Add(
					point.Value,
					new TemplatePointVisual(editor, toolMap, point.Value, manager, transform));
			}
		}

		protected override RenderDescription BuildCentermarkDescription(Vector2 location, Size2F size, int brush = -1, int backgroundBrush = -1)
		{
			var desc = base.BuildCentermarkDescription(location, size, brush, backgroundBrush);
			// Only the Z order changes, lifting centre marks to their own layer.
			desc.ZOrder = TemplateRenderingZOrders.CenterMark;
			return desc;
		}

		public override void Dispose()
		{
			base.Dispose();

			// Runs after base.Dispose, which must not rely on these collections.
			ControlVisuals.Dispose();
			TemplatePointVisuals.Dispose();
		}
	}
}
