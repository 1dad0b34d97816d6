/*
 * Ink status: InkOk, OutOfInk, MissingCartridge or InkLevelLow.
 */
namespace Quaneren.Core.Plotting.Printing
{
    public enum InkStatusType
    {
        InkOk,
        OutOfInk,
        MissingCartridge,
        InkLevelLow
    }
}
