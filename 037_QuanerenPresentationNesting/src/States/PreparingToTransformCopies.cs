/*
 * Editor state holding the click point before a copy transform starts; it sets
 * IgnoreMouseCaptureInterface to true.
 */
using SharpDX;

using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Nesting.States
{
	public class PreparingToTransformCopies : State
	{
		public PreparingToTransformCopies(System.Windows.Point clickPoint)
		{
			ClickPoint = clickPoint;
		}

		public System.Windows.Point ClickPoint { get; }

		public override bool IgnoreMouseCaptureInterface => true;
	}
}
