/*
 * A template-driven tooltip control that holds a header, hotkey text, description, optional image
 * and an F1-help flag as dependency properties for its style to present. Its only logic keeps the
 * read-only HasImageSource in step with ImageSource through a change callback. A template can bind
 * to that flag rather than testing the image for null. The static constructor ties the control to
 * its default style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Quaneren.Presentation.Core.Controls
{
    public class UniformToolTip : Control
    {
        /// <summary>
        /// The string properties default to null and have no callbacks; their values pass straight
        /// to the template.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(
                nameof(Header),
                typeof(string),
                typeof(UniformToolTip),
                new PropertyMetadata(null));

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty HotkeyProperty =
            DependencyProperty.Register(
                nameof(Hotkey),
                typeof(string),
                typeof(UniformToolTip),
                new PropertyMetadata(null));

        public string Hotkey
        {
            get => (string)GetValue(HotkeyProperty);
            set => SetValue(HotkeyProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(
                nameof(Description),
                typeof(string),
                typeof(UniformToolTip),
                new PropertyMetadata(null));

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(
                nameof(ImageSource),
                typeof(ImageSource),
                typeof(UniformToolTip),
                new PropertyMetadata(null, ImageSourcePropertyChanged));

        /// <summary>
        /// The key is internal, so only code in this assembly can write the value; everyone else
        /// reads it through HasImageSource. The metadata gives no default, so it starts as false,
        /// matching the null default of ImageSource.
        /// </summary>
        internal static readonly DependencyPropertyKey HasImageSourcePropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(HasImageSource),
                typeof(bool),
                typeof(UniformToolTip),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Any non-null source sets the flag to true, and clearing the image sets it back to false.
        /// </summary>
        private void ImageSourcePropertyChanged(object newValue)
        {
            SetValue(HasImageSourcePropertyKey, newValue != null);
        }

        /// <summary>
        /// Forwards the callback to the instance method; WPF calls it only when the value actually
        /// changes.
        /// </summary>
        private static void ImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformToolTip)d).ImageSourcePropertyChanged(e.NewValue);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Reads through the key's DependencyProperty, because only the key itself allows writes.
        /// </summary>
        public bool HasImageSource => (bool)GetValue(HasImageSourcePropertyKey.DependencyProperty);

        // ------------------------------------------------------------

        public static readonly DependencyProperty IsShowingF1HelpProperty =
            DependencyProperty.Register(
                nameof(IsShowingF1Help),
                typeof(bool),
                typeof(UniformToolTip),
                new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true, while every other property here defaults to null.
        /// </summary>
        public bool IsShowingF1Help
        {
            get => (bool)GetValue(IsShowingF1HelpProperty);
            set => SetValue(IsShowingF1HelpProperty, value);
        }


        // ========================================================
        // --------------------------------------- INITIALIZATION -
        // ========================================================

        static UniformToolTip()
        {
            // Without this override, the control would use the base Control style and get no
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformToolTip), new FrameworkPropertyMetadata(typeof(UniformToolTip)));
        }
    }
}
