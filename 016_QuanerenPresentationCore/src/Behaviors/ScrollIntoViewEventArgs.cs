/*
 * Carries the non-null item a data context asks a list or grid to scroll to.
 */
using System;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class ScrollIntoViewEventArgs : EventArgs
	{
		public ScrollIntoViewEventArgs(object item)
		{
			Item = item ?? throw new ArgumentNullException("item");
		}

		public object Item { get; }
	}
}
