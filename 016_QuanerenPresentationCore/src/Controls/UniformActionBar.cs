/*
 * A content control whose look comes entirely from the theme style keyed to its own type; child
 * markup fills Content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Controls
{
    [ContentProperty("Content")]
    public class UniformActionBar : ContentControl
    {
        static UniformActionBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformActionBar), new FrameworkPropertyMetadata(typeof(UniformActionBar)));
        }
    }
}
