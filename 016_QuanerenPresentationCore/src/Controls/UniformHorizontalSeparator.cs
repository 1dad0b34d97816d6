/*
 * A control with no behaviour of its own; the default style key selects this type's theme style
 * for drawing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformHorizontalSeparator : Control
    {
        static UniformHorizontalSeparator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformHorizontalSeparator), new FrameworkPropertyMetadata(typeof(UniformHorizontalSeparator)));
        }
    }
}
