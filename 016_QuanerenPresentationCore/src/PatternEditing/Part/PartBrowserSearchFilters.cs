/*
 * Bit flags for part search fields; All combines 1+2+4+8+16, which is 31.
 */
using System;

namespace Quaneren.Presentation.Core.PatternEditing.Part {
	[Flags]
	public enum PartBrowserSearchFilters {
		None = 0,
		PartNumber = 1,
		Description = 2,
		Cost = 4,
		Vendor = 8,
		VendorStockNumber = 16,
		All = PartNumber | Description | Cost | Vendor | VendorStockNumber
	}
}
