/*
 * Bit flags for which part fields a search checks. All is 31, which sets all five field bits
 * (1+2+4+8+16).
 */
using System;

namespace Quaneren.PartLibrary.LibraryManagement
{
    [Flags]
    public enum SearchFields
    {
        None = 0,

        PartNumber = 1,

        Description = 2,

        Cost = 4,

        Vendor = 8,

        VendorStockNumber = 16,

        All = 31
    }
}
