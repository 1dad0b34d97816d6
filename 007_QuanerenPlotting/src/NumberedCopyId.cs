/*
 * Pairs a Guid with a number as an immutable value.
 */
using System;

namespace Quaneren.Plotting
{
	public class NumberedCopyId
	{
		public readonly Guid Id;
		public readonly int Number;

		public NumberedCopyId(Guid id, int number)
		{
			Id = id;
			Number = number;
		}
	}
}
