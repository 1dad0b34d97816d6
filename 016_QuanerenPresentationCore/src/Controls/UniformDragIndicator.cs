/*
 * A control with no behaviour of its own; its default style key points WPF at this type's theme
 * style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformDragIndicator : Control
    {
        static UniformDragIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformDragIndicator), new FrameworkPropertyMetadata(typeof(UniformDragIndicator)));
        }
    }

}
