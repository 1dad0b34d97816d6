/*
 * A toggle button with an optional icon, an icon size and an orientation setting. Setting Icon
 * runs IconChanged, which derives the read-only HasIcon from whether the new image is null. The
 * other properties are only stored with their defaults; the class itself does not read them.
 */
namespace Quaneren.Presentation.Core.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    ///     A <see cref="ToggleButton" /> that supports button images.
    /// </summary>
    public class UniformRibbonToggleButton : ToggleButton
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(UniformRibbonToggleButton), 
                new PropertyMetadata(null, IconChanged));

        /// <summary>
        /// NotDataBindable keeps it from being the target of a binding. Being read-only, it is
        /// written through this key, which the private setter uses. Its default of false matches
        /// the null Icon.
        /// </summary>
        public static readonly DependencyPropertyKey HasIconProperty =
            DependencyProperty.RegisterReadOnly(nameof(HasIcon), typeof(bool), typeof(UniformRibbonToggleButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.NotDataBindable));

        /// <summary>
        /// Typed double, so the default has to be written 16.0; the int 16 would fail the
        /// registration's type check. Here width and height are doubles, while UniformButton uses
        /// ints for the same settings.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register(nameof(IconWidth), typeof(double), typeof(UniformRibbonToggleButton), new PropertyMetadata(16.0));

        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register(nameof(IconHeight), typeof(double), typeof(UniformRibbonToggleButton), new PropertyMetadata(16.0));

        /// <summary>
        /// Defaults to Horizontal; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(UniformRibbonToggleButton), new PropertyMetadata(Orientation.Horizontal));

        static UniformRibbonToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformRibbonToggleButton), new FrameworkPropertyMetadata(typeof(UniformRibbonToggleButton)));
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        private static void IconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A checked cast: if d is not this type, nothing happens instead of an exception being
            // thrown.
            var button = d as UniformRibbonToggleButton;
            if (button != null)
                button.HasIcon = e.NewValue != null;
        }

        /// <summary>
        ///     Controls whether the button has an icon or not.
        /// </summary>
        public bool HasIcon
        {
            get { return (bool)GetValue(HasIconProperty.DependencyProperty); }
            private set { SetValue(HasIconProperty, value); }
        }

        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
