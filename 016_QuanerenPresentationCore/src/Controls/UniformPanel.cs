namespace Quaneren.Presentation.Core.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///     A ContentControl which has rounded corners.
    /// </summary>
    public class UniformPanel : ContentControl
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(UniformPanel), new PropertyMetadata(default(CornerRadius)));

        static UniformPanel()
        {
            // Makes the theme style keyed on UniformPanel apply, since that style draws the
            // rounded shape.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformPanel), new FrameworkPropertyMetadata(typeof(UniformPanel)));
        }

        /// <summary>
        ///     <para>Corner radii for the shape created by UniformPanel.  Does not include a Border. </para> 
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
