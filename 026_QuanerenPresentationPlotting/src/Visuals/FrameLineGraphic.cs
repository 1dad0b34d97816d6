/*
 * Builds a hidden, dashed vertical line render description at a given X position, running from
 * zero up to the height of the current nest material's bounds.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Plotting.Visuals
{
	public static class FrameLineGraphic
	{
		public static RenderDescription Build(float position, ProjectDefinition projectDefinition, ProjectBrushes brushes)
		{
			var bounds = projectDefinition.Project.CurrentNest.Material.GetBounds();
			var xPos = position;
			var yUp = (float)bounds.Height;

			var geometry = LineBuilder.Make(new SharpDX.Vector2(xPos, 0), new SharpDX.Vector2(xPos, yUp), 0);

			var lineStyle = new StrokeStyleProperties
			{
				DashStyle = DashStyle.Custom,
				StartCap = CapStyle.Square,
				EndCap = CapStyle.Square
			};
			// Direct2D scales custom dash lengths by the stroke width, so the 6-on, 2-off pattern
			// at width 2 draws 12 units of line and 4 of gap.
			var dashedStyle = new StrokeStyle(ResourceManager.Direct2DFactory, lineStyle, new[] { 6.0f, 2.0f });

			// The stroke width of 2 comes from the element itself. The line starts invisible, so a
			// caller must set IsVisible to show it.
			var ren = new RenderDescription(new GeometryElement(geometry, brushes.Common[ProjectBrush.NestBiteLine], BasicElementFlags.None, GeometryDrawMethod.Stroked, 2, GeometryStrokeWidthOptions.UseStrokeWidthFromElement, dashedStyle), null)
			{
				AntialiasMode = AntialiasMode.Aliased,
				IsVisible = false,
				ZOrder = ProjectRenderingZOrders.BiteLine,
			};
			return ren;
		}
	}
}
