/*
 * Adds a styleable AnimatedFillVisibility property to the standard progress bar. It is stored as a
 * dependency property that defaults to Visible, so styles, templates and bindings can set it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformProgressBar : ProgressBar
    {
        public static readonly DependencyProperty AnimatedFillVisibilityProperty;
        static UniformProgressBar()
        {
            AnimatedFillVisibilityProperty = DependencyProperty.Register("AnimatedFillVisibility", typeof(Visibility), typeof(UniformProgressBar), new PropertyMetadata(Visibility.Visible));
            // Overriding the default style key makes the framework look up a style keyed by this
            // type instead of the one for ProgressBar.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformProgressBar), new FrameworkPropertyMetadata(typeof(UniformProgressBar)));
        }

        public Visibility AnimatedFillVisibility
        {
            get
            {
                return (Visibility)GetValue(AnimatedFillVisibilityProperty);
            }
            set
            {
                SetValue(AnimatedFillVisibilityProperty, value);
            }
        }
    }
}
