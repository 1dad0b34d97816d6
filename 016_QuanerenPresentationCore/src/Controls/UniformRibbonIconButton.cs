/*
 * A Button with its own default style that carries icon, hover icon, icon size, corner radius and
 * style-variant values for its template to use. The only logic is the HoverIcon callback, which
 * keeps the read-only HasHoverIcon flag in step with whether a hover image is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformRibbonIconButton : Button
    {
        #region Constructors

        static UniformRibbonIconButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformRibbonIconButton), new FrameworkPropertyMetadata(typeof(UniformRibbonIconButton)));
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// The image given to the template; no callback is attached, so changing it has no effect
        /// in code.
        /// </summary>
        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(UniformRibbonIconButton), new PropertyMetadata(default(ImageSource)));

        /// <summary>
        /// Setting this flips HasHoverIcon through HoverIconChanged, so style triggers can react to
        /// the flag rather than test the image for null.
        /// </summary>
        public ImageSource HoverIcon
        {
            get => (ImageSource)GetValue(HoverIconProperty);
            set => SetValue(HoverIconProperty, value);
        }
        public static readonly DependencyProperty HoverIconProperty =
            DependencyProperty.Register("HoverIcon", typeof(ImageSource), typeof(UniformRibbonIconButton), new PropertyMetadata(null, HoverIconChanged));

        /// <summary>
        /// Runs on every change of HoverIcon; for example, setting an image gives true and clearing
        /// it back to null gives false.
        /// </summary>
        private static void HoverIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UniformRibbonIconButton iconButton) { iconButton.HasHoverIcon = (e.NewValue != null); }
        }

        /// <summary>
        /// Read through the key's DependencyProperty and written through the key itself, as
        /// read-only dependency properties require, so only this class can set it.
        /// </summary>
        public bool HasHoverIcon
        {
            get => (bool)GetValue(HasHoverIconProperty.DependencyProperty);
            private set => SetValue(HasHoverIconProperty, value);
        }
        /// <summary>
        /// Registered read-only with default false and NotDataBindable, so it cannot be the target
        /// of a binding.
        /// </summary>
        public static readonly DependencyPropertyKey HasHoverIconProperty = DependencyProperty.RegisterReadOnly(
            "HasHoverIcon", typeof(bool), typeof(UniformRibbonIconButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.NotDataBindable));

        /// <summary>
        /// Defaults to 16 device-independent units, as does IconHeight.
        /// </summary>
        public double IconWidth
        {
            get => (double) GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth",
            typeof(double), typeof(UniformRibbonIconButton), new PropertyMetadata(16.0));

        public double IconHeight
        {
            get => (double) GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }
        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight",
            typeof(double), typeof(UniformRibbonIconButton), new PropertyMetadata(16.0));

        /// <summary>
        /// Defaults to UniformRibbonIconButtonStyle.Normal.
        /// </summary>
        public UniformRibbonIconButtonStyle ButtonStyle
        {
            get => (UniformRibbonIconButtonStyle)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }
        public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register("ButtonStyle",
            typeof(UniformRibbonIconButtonStyle), typeof(UniformRibbonIconButton),
            new PropertyMetadata(UniformRibbonIconButtonStyle.Normal));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        /// <summary>
        /// The default CornerRadius() has every corner at 0, so corners are square unless set.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
            typeof(CornerRadius), typeof(UniformRibbonIconButton), new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool ShowBackgroundInNormalState
        {
            get => (bool)GetValue(ShowBackgroundInNormalStateProperty);
            set => SetValue(ShowBackgroundInNormalStateProperty, value);
        }
        public static readonly DependencyProperty ShowBackgroundInNormalStateProperty = DependencyProperty.Register(
            "ShowBackgroundInNormalState", typeof(bool), typeof(UniformRibbonIconButton),
            new PropertyMetadata(false));

        #endregion
    }
}
