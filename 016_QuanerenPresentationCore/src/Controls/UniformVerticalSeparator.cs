/*
 * A control with no behaviour of its own; the default style key selects this type's theme style
 * for drawing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformVerticalSeparator : Control
    {
        static UniformVerticalSeparator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformVerticalSeparator), new FrameworkPropertyMetadata(typeof(UniformVerticalSeparator)));
        }
    }
}
