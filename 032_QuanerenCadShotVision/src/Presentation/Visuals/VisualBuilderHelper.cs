/*
 * Turns one entity into a render description: its geometry is built under the given transform,
 * stroked with the editor's user brush for the colour, and tagged for perimeter confirmation.
 */
using Quaneren.Presentation.Core.Rendering;
using SharpDX;
using Point = System.Windows.Point;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using System.Windows.Media;

namespace Quaneren.CadShotVision.Presentation.Visuals
{
	internal static class VisualBuilderHelper
	{
		#region Methods

		internal static RenderDescription CreateEntityDescription(Quaneren.Presentation.Imaging.IEditor editor, Entity entity,
			SharpDX.Matrix3x2 transform, System.Windows.Media.Color brush)
		{
			// A new ToolMap is passed on each call, and the caller's matrix positions the
			// geometry.
			var geometry = GeometryBuilders.Get(entity, new ToolMap(), transform);
			var element = new GeometryElement
			(
				geometry, editor.Brushes.User[brush]
			);
			var description = new RenderDescription
			(
				element
			)
			{
				// The group and z-order place this description with the perimeter drawing in that
				// editor mode.
				RenderingGroup = CadShotEditorMode.PerimeterConfirmation,
				ZOrder = CadShotRenderingZOrders.Perimeter
			};
			return description;
		}

		#endregion
	}
}
