/*
 * Cancelable, mouse-captured state for a scaling drag of geometry points. It keeps its own
 * snapshot of the points and shows a cross cursor while the mouse is captured.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class DragGeometryPointsWithScaling : CancelableState, IContinuousRenderState, IMouseCapturedState
	{
		public DragGeometryPointsWithScaling(IEnumerable<GeometryPoint> geometryPoints, System.Action cancelAction) : base(cancelAction)
		{
			// Copies the sequence into a new list, so later changes to the caller's sequence do
			// not reach this state; a null sequence throws.
			GeometryPoints = geometryPoints.ToList().AsReadOnly();
		}


		public ReadOnlyCollection<GeometryPoint> GeometryPoints { get; }

		#region IMouseCapturedState

		public object RecaptureCursor => Cursors.Cross;

		#endregion
	}
}
