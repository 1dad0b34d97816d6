/*
 * Event data that carries a read-only collection of slices, stored exactly as passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Slicer;

namespace Plugin.Slicer.Events
{
	public class SliceSelectionChangedEventArgs : EventArgs
	{
		public SliceSelectionChangedEventArgs(IReadOnlyCollection<Slice> slices)
		{
			Slices = slices;
		}

		public IReadOnlyCollection<Slice> Slices { get; private set; }
	}
}
