/*
 * Event data holding one read-only flag, false by default, that asks a close to make the result
 * counter-clockwise.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
	using System;

	public class CloseToolEventArgs : EventArgs
	{
		public CloseToolEventArgs(bool makeCounterClockwise = false)
		{
			this.MakeCounterClockwise = makeCounterClockwise;
		}

		public bool MakeCounterClockwise { get; private set; }
	}
}
