/*
 * Shows an optional icon and a text heading above hosted content, collapsing the icon or text
 * element when it has nothing to show. OnApplyTemplate looks up three required template parts and
 * throws if any is missing or of the wrong type. The Icon and Text change callbacks only update
 * visibility once the parts are stored, so OnApplyTemplate re-runs both updates to catch up on
 * values set before the template existed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
    [TemplatePart(Name = "PART_Icon", Type = typeof(Image))]
    [TemplatePart(Name = "PART_Text", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_Content", Type = typeof(ContentPresenter))]
    public class UniformHeadingBar : ContentControl {
        #region Fields
        /// <summary>
        /// Null until OnApplyTemplate runs; the change handlers check for that and skip their work
        /// while it is null.
        /// </summary>
        private Image _partIcon;
        private TextBlock _partText;
        private ContentPresenter _partContent;
        #endregion
        #region Constructors

        /// <summary>
        /// Points the default style key at this type so the theme style keyed by UniformHeadingBar
        /// is applied instead of the ContentControl style.
        /// </summary>
        static UniformHeadingBar() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformHeadingBar), new FrameworkPropertyMetadata(typeof(UniformHeadingBar)));
        }
        #endregion
        #region Methods

        /// <summary>
        /// Returns the named template child cast to T, or throws NotImplementedException when the
        /// child is absent or is not a T, so a template missing a part fails at apply time.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : class {
            if (!(GetTemplateChild(partName) is T part)) {
                throw new System.NotImplementedException("Required template part not implemented.");
            }

            return part;
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            _partIcon = GetTemplatePart<Image>("PART_Icon");
            _partText = GetTemplatePart<TextBlock>("PART_Text");
            _partContent = GetTemplatePart<ContentPresenter>("PART_Content");

            // Icon and Text may already hold values from XAML or bindings, and their callbacks ran
            // while the parts were still null, so visibility is applied here.
            OnIconChanged();
            OnTextChanged();
        }
        #endregion
        #region Properties
        #region Icon
        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon",
            typeof(ImageSource),
            typeof(UniformHeadingBar),
            new PropertyMetadata(
                default(ImageSource),
                OnIconPropertyChanged)
        );
        /// <summary>
        /// Visibility only: the image is Collapsed when Icon is null, so it takes no layout space.
        /// </summary>
        private void OnIconChanged()
        {
            if (_partIcon != null)
            {
                _partIcon.Visibility = Icon != null
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }
        private static void OnIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformHeadingBar)d).OnIconChanged();
        }
        #endregion
        #region Text
        private void OnTextChanged()
        {
            if (_partText != null)
            {
                // Whitespace counts as empty, so Text = "   " collapses the text block just as
                // null does.
                _partText.Visibility = !string.IsNullOrWhiteSpace(Text)
                    ? Visibility.Visible
                    : Visibility.Collapsed
                    ;
            }
        }
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(UniformHeadingBar),
            new PropertyMetadata(
                default(string),
                OnTextPropertyChanged)
        );

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformHeadingBar)d).OnTextChanged();
        }
        #endregion
        #endregion
    }
}
