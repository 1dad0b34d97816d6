/*
 * Label text sizes, FontSize10 to FontSize24, numbered 0 to 4.
 */
namespace Quaneren.Core.Plotting.LabelPrinting
{
    public enum LabelTextSize
    {
        FontSize10,
        FontSize12,
        FontSize14,
        FontSize18,
        FontSize24
    }
}
