/*
 * State signaling a canceled operation. It carries one mutable flag,
 * IsNotCancelingWithLeftMouseDown, which is false unless passed true.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class OperationCanceled : State
	{
		public OperationCanceled(bool isNotCancelingWithLeftMouseDown = false)
		{
			IsNotCancelingWithLeftMouseDown = isNotCancelingWithLeftMouseDown;
		}

		public bool IsNotCancelingWithLeftMouseDown { get; set; }
	}
}
