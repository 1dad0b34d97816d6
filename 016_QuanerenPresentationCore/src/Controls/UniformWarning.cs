/*
 * Shows a warning or information text with a template hyperlink that opens a message box holding
 * the Details text. OnApplyTemplate moves the Click handler from any earlier link to the new
 * PART_LINK, which may be absent. A click picks the first active window that has content as the
 * owner, then calls ShowWarning when IsWarning is true and ShowInformation otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Quaneren.Presentation.Core.Controls
{
    [TemplatePart(Name = "PART_LINK", Type = typeof(Hyperlink))]
    public sealed class UniformWarning : Control
    {
        #region Fields
        
        /// <summary>
        /// Kept so the Click handler can be removed when the template is applied again.
        /// </summary>
        private Hyperlink _link;

        #endregion

        #region Constructors

        static UniformWarning()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformWarning), new FrameworkPropertyMetadata(typeof(UniformWarning)));
        }

        #endregion

        #region Public Methods
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_link != null)
            {
                _link.Click -= Link_Click;
            }

            // The as-cast yields null for a missing part or one that is not a Hyperlink, and the
            // check below then skips subscribing.
            _link = GetTemplateChild("PART_LINK") as Hyperlink;

            if (_link != null)
            {
                _link.Click += Link_Click;
            }
        }

        #endregion

        #region Private Methods

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            Window currentWindow = null;
            // Windows are checked in collection order and the loop stops at the first match; if
            // none is active and has content, currentWindow stays null and is passed on as it is.
            foreach (Window child in Application.Current.Windows)
            {
                if (child == null) { continue; }
                if (!child.HasContent) { continue; }
                if (!child.IsActive) { continue; }

                currentWindow = child;
                break;
            }

            if (this.IsWarning)
            {
                UniformMessageBox.ShowWarning(currentWindow, Details);
                return;
            }

            UniformMessageBox.ShowInformation(currentWindow, Details);
        }
        #endregion

        #region Properties

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(UniformWarning), new PropertyMetadata(default(string)));

        public string Details
        {
            get => (string) GetValue(DetailsProperty);
            set => SetValue(DetailsProperty, value);
        }

        /// <summary>
        /// The typed null selects the callback overload, so Details starts as null with no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty DetailsProperty = DependencyProperty.Register("Details",
            typeof(string), typeof(UniformWarning), new PropertyMetadata(default(PropertyChangedCallback)));

        public bool IsWarning
        {
            get => (bool) GetValue(IsWarningProperty);
            set => SetValue(IsWarningProperty, value);
        }

        /// <summary>
        /// Defaults to true, so a click shows a warning unless this is set to false.
        /// </summary>
        public static readonly DependencyProperty IsWarningProperty = DependencyProperty.Register("IsWarning",
            typeof(bool), typeof(UniformWarning), new PropertyMetadata(true));

        #endregion
    }
}
