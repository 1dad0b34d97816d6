namespace Quaneren.Presentation.Core.Controls
{
    using System.Windows;

    /// <summary>
    ///     A button that supports rounded corners.
    /// </summary>
    public class UniformRibbonButton : UniformButton
    {
        /// <summary>
        /// The default is zero on every corner, so the button is square until a radius is set.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            nameof(CornerRadius),
            typeof(CornerRadius),
            typeof(UniformRibbonButton),
            new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// Defaults to None. The variant has effect only through the theme style keyed on this
        /// type.
        /// </summary>
        public static readonly DependencyProperty StyleVariantProperty = DependencyProperty.Register(
            nameof(StyleVariant),
            typeof(UniformRibbonButtonStyleVariant),
            typeof(UniformRibbonButton),
            new PropertyMetadata(UniformRibbonButtonStyleVariant.None));

        static UniformRibbonButton()
        {
            // Needed so this subclass gets its own theme style rather than the one for
            // UniformButton.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformRibbonButton), new FrameworkPropertyMetadata(typeof(UniformRibbonButton)));
        }

        /// <summary>
        ///     The CornerRadius defines a radius for rounding the corners of the button.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        ///     Changes the style variant of this button.
        /// </summary>
        public UniformRibbonButtonStyleVariant StyleVariant
        {
            get { return (UniformRibbonButtonStyleVariant)GetValue(StyleVariantProperty); }
            set { SetValue(StyleVariantProperty, value); }
        }
    }
}
