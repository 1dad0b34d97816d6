/*
 * Holds the settings of a heading block as dependency properties: an icon, a text, corner
 * rounding, a tooltip and the state of an optional check box. The class neither reads nor changes
 * any of these values. It only registers them with defaults and points the default style lookup at
 * its own type, so their effect depends on the style and bindings that use them.
 */
namespace Quaneren.Presentation.Core.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class UniformHeading : ContentControl
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(UniformHeading), new PropertyMetadata(null));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(UniformHeading), new PropertyMetadata(null));

        /// <summary>
        /// Zero on every corner by default, so the heading starts square.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(UniformHeading), new PropertyMetadata(new CornerRadius(0)));

        public static readonly DependencyProperty IsCheckableProperty =
            DependencyProperty.Register(nameof(IsCheckable), typeof(bool), typeof(UniformHeading), new PropertyMetadata(false));

        /// <summary>
        /// Nullable so a third, indeterminate state can be stored; the default is a boxed false,
        /// which fits bool?. BindsTwoWayByDefault means a binding written without a Mode also
        /// pushes changes of the check state back to its source.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(UniformHeading), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Typed object, so either a plain string or a whole element can be given as the tooltip.
        /// </summary>
        public static readonly DependencyProperty HeadingToolTipProperty =
            DependencyProperty.Register(nameof(HeadingToolTip), typeof(object), typeof(UniformHeading), new PropertyMetadata(null));

        public static readonly DependencyProperty IsCheckBoxEnabledProperty =
            DependencyProperty.Register(nameof(IsCheckBoxEnabled), typeof(bool), typeof(UniformHeading), new PropertyMetadata(true));

        /// <summary>
        /// Only a flag; nothing in this class stops IsChecked from holding null while it is false.
        /// </summary>
        public static readonly DependencyProperty IsCheckBoxThreeStateProperty =
            DependencyProperty.Register(nameof(IsCheckBoxThreeState), typeof(bool), typeof(UniformHeading), new PropertyMetadata(false));

        static UniformHeading()
        {
            // Makes WPF look up the default style keyed by UniformHeading instead of the one
            // inherited from ContentControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformHeading), new FrameworkPropertyMetadata(typeof(UniformHeading)));
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public object HeadingToolTip
        {
            get { return GetValue(HeadingToolTipProperty); }
            set { SetValue(HeadingToolTipProperty, value); }
        }

        public bool IsCheckBoxEnabled
        {
            get { return (bool)GetValue(IsCheckBoxEnabledProperty); }
            set { SetValue(IsCheckBoxEnabledProperty, value); }
        }

        public bool IsCheckBoxThreeState
        {
            get { return (bool)GetValue(IsCheckBoxThreeStateProperty); }
            set { SetValue(IsCheckBoxThreeStateProperty, value); }
        }
    }
}
