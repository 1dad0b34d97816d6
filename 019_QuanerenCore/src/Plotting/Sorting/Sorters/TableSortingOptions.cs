/*
 * Separate ascending or descending directions for vertical and horizontal ordering.
 */
namespace Quaneren.Core.Plotting.Sorting.Sorters
{
	public enum VerticalOrder
	{
		Ascending,

		Descending
	}

	public enum HorizontalOrder
	{
		Ascending,

		Descending
	}
}
