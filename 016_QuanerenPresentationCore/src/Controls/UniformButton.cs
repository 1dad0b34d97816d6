/*
 * Adds icon settings to a button derived from UniformPopupButtonBase: an Icon image, its size in
 * whole pixels and whether it sits left of the text. HasIcon is not set by callers; the change
 * callback on Icon recomputes it from each new value, so a style can react to HasIcon without
 * testing Icon for null itself.
 */
namespace Quaneren.Presentation.Core.Controls
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    ///     A button with more easily customizable position for the Icon.
    /// </summary>
    public class UniformButton : UniformPopupButtonBase
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), 
            typeof(ImageSource),
            typeof(UniformButton), 
            new PropertyMetadata(null, OnIconPropertyChanged));

        /// <summary>
        /// Kept internal as a key so only this assembly can write HasIcon, and the private setter
        /// does it through this key. Readers go through the key's DependencyProperty, as the getter
        /// does. Its default of false agrees with Icon's null default, so HasIcon is correct before
        /// any icon is set.
        /// </summary>
        internal static readonly DependencyPropertyKey HasIconProperty =
            DependencyProperty.RegisterReadOnly(nameof(HasIcon), typeof(bool), typeof(UniformButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IconLeftOfTextProperty = DependencyProperty.Register(
            nameof(IconLeftOfText),
            typeof(bool),
            typeof(UniformButton),
            new PropertyMetadata(true));

        /// <summary>
        /// Typed int, so the default must be the int 16; a double such as 16.0 would fail the
        /// registration's type check. IconHeight follows the same rule.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(
            nameof(IconWidth),
            typeof(int),
            typeof(UniformButton),
            new PropertyMetadata(16));

        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(
            nameof(IconHeight),
            typeof(int),
            typeof(UniformButton),
            new PropertyMetadata(16));


        static UniformButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformButton), new FrameworkPropertyMetadata(typeof(UniformButton)));
        }

        private static void OnIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (UniformButton)d;
            // Any non-null image counts, whatever its size; setting Icon back to null turns
            // HasIcon off again.
            button.HasIcon = e.NewValue != null;
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        ///     Controls whether the button has an icon or not.
        /// </summary>
        public bool HasIcon
        {
            get { return (bool)GetValue(HasIconProperty.DependencyProperty); }
            private set { SetValue(HasIconProperty, value); }
        }

        public bool IconLeftOfText
        {
            get { return (bool)GetValue(IconLeftOfTextProperty); }
            set { SetValue(IconLeftOfTextProperty, value); }
        }

        public int IconWidth
        {
            get { return (int)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        public int IconHeight
        {
            get { return (int)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }
    }
}
