/*
 * Color wheel picker event signature: a sender plus ColorWheelPickerEventArgs.
 */
namespace Quaneren.Presentation.Core.ColorPicking
{
    public delegate void ColorWheelPickerEventHandler(object sender, ColorWheelPickerEventArgs e);
}
