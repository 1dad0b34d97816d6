/*
 * Editor state that records the point where a marquee selection started, fixed at construction.
 */
using SharpDX;

using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Nesting.States
{
	public class MarqueeSelecting : State
	{
		public MarqueeSelecting(System.Windows.Point clickPoint)
		{
			ClickPoint = clickPoint;
		}

		public System.Windows.Point ClickPoint { get; }
	}
}
