/*
 * Continuously rendered state for panning during a measurement. It keeps the clicked point as a
 * WPF Point, which is the same type that ClickPoint exposes.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using System.Windows;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class PanWhileMeasuring : State, IContinuousRenderState
	{
		public PanWhileMeasuring(System.Windows.Point clickPoint)
		{
			ClickPoint = clickPoint;
		}

		public Point ClickPoint { get; }
	}
}
