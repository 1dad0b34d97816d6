/*
 * Axis-constrained counterpart of DragGeometryPointsWithScaling. It reuses that state's geometry
 * points and adds guide render descriptions, an optional reference position and a cross cursor
 * while the mouse is captured.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class DragGeometryPointsAlongAxisWithScaling : CancelableState, IContinuousRenderState, IMouseCapturedState
	{
		public DragGeometryPointsAlongAxisWithScaling(DragGeometryPointsWithScaling state, List<RenderDescription> guideRenderDescriptions, System.Action cancelAction) : base(cancelAction)
		{
			// The previous state is stored without a check, and GeometryPoints dereferences it on
			// every read.
			PreviousState = state;
			// The guide list is wrapped rather than copied, and a null list throws here.
			GuideRenderDescriptions = guideRenderDescriptions.AsReadOnly();
		}


		public DragGeometryPointsWithScaling PreviousState { get; }

		public ReadOnlyCollection<RenderDescription> GuideRenderDescriptions { get; set; }
		public ReadOnlyCollection<GeometryPoint> GeometryPoints => PreviousState.GeometryPoints;

		public Point2d? ReferencePosition { get; set; }

		#region IMouseCapturedState

		public object RecaptureCursor => Cursors.Cross;

		#endregion
	}
}
