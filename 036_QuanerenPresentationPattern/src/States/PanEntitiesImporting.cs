/*
 * Continuously rendered, mouse-captured state for panning while an import drag is active. It keeps
 * the DragEntitiesImporting state, which must not be null, and the point where the pan started.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using System.Windows;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class PanEntitiesImporting : State, IContinuousRenderState, IMouseCapturedState
	{
		public PanEntitiesImporting(DragEntitiesImporting dragState, Point startPoint)
		{
			DragState = dragState ?? throw new System.ArgumentNullException(nameof(dragState));
			StartPoint = startPoint;
		}

		public DragEntitiesImporting DragState { get; }
		public Point StartPoint { get; }

		#region IMouseCapturedState

		/// <summary>
		/// While the mouse is captured, the cursor is the custom grabbing cursor from CursorsPlus.
		/// </summary>
		public object RecaptureCursor => CursorsPlus.Grabbing.Cursor;

		#endregion
	}
}
