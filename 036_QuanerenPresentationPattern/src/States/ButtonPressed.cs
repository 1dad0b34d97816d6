/*
 * State for a pressed button that can opt out of mouse capture through an overridden flag.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class ButtonPressed : State
	{
		/// <summary>
		/// The default true leaves IgnoreMouseCaptureInterface false; passing false sets it true.
		/// </summary>
		public ButtonPressed(bool captureMouse = true)
		{
			IgnoreMouseCaptureInterface = !captureMouse;
		}


		public override bool IgnoreMouseCaptureInterface { get; }

	}
}
