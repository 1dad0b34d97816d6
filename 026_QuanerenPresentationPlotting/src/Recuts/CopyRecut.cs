/*
 * Pairs a copy with a recut flag; each assignment raises RecutChanged, even when the value does
 * not change.
 */
using System;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Presentation.Plotting.Recuts
{
	public class CopyRecut
	{
		bool _recut;

		public CopyRecut(Copy copy)
		{
			Copy = copy;
		}

		public event EventHandler RecutChanged;

		public Copy Copy { get; }

		public bool Recut
		{
			get => _recut;
			set
			{
				_recut = value;
				RecutChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
