/*
 * Pairs a pattern copy with a display number and keeps that number when the copy is transformed.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Plotting
{
	public class NumberedCopy
	{
		public readonly Copy Copy;
		public readonly int Number;

		public NumberedCopy(Copy copy, int number)
		{
			Copy = copy;
			Number = number;
		}

		/// <summary>
		/// A number of -1 marks the copy as unnumbered, so CanDisplayNumber is false.
		/// </summary>
		public NumberedCopy(Copy copy)
			: this(copy, -1)
		{ }

		public bool CanDisplayNumber => Number >= 0;

		public NumberedCopy Transform(ITransform2d tm)
		{
			return new NumberedCopy(Copy.Transform(tm), Number);
		}
	}
}
