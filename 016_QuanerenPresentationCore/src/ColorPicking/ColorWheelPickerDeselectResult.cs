/*
 * Internal enum with three possible results of a color wheel picker deselect attempt.
 */
namespace Quaneren.Presentation.Core.ColorPicking
{
    enum ColorWheelPickerDeselectResult
    {
        Deselected,
        NotSelected,
        Toggled,
    }
}
