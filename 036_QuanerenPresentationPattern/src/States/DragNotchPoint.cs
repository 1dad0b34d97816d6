/*
 * Mouse-captured state for dragging a single notch point, which must be non-null. It shows a cross
 * cursor while the mouse is captured.
 */
using System;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class DragNotchPoint : State, IMouseCapturedState
	{
		public DragNotchPoint(NotchPoint notchPoint)
		{
			NotchPoint = notchPoint ?? throw new ArgumentNullException(nameof(notchPoint));
		}


		public NotchPoint NotchPoint { get; }

		/// <summary>
		/// Clears the notch point's primitive render descriptions first, then runs the base
		/// cleanup.
		/// </summary>
		public override void Cleanup()
		{
			NotchPoint.CleanupPrimitiveRenderDescriptions();

			base.Cleanup();
		}

		#region IMouseCapturedState

		public object RecaptureCursor => Cursors.Cross;

		#endregion
	}
}
