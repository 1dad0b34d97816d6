/*
 * Editor state for panning that keeps the starting click point and supplies the grabbing cursor as
 * its recapture cursor.
 */
using SharpDX;

using Quaneren.Presentation.Core.Editors;

using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Nesting.States
{
	public class Pan : State, IContinuousRenderState, IMouseCapturedState
	{
		public Pan(System.Windows.Point clickPoint)
		{
			ClickPoint = clickPoint;
		}

		public System.Windows.Point ClickPoint { get; }

		public object RecaptureCursor => CursorsPlus.Grabbing.Cursor;
	}
}
