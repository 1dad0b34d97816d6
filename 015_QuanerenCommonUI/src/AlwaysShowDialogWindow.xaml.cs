/*
 * Shows a message window with an "always show" checkbox. The static ShowDialog skips the window
 * entirely when the caller's flag is already false. Otherwise it shows the window modally and
 * writes the checkbox state back through the ref parameter. The WindowType picks the title-bar
 * icon and decides whether Yes/No buttons are offered: ShowYesNoButtons is true only for
 * Confirmation.
 */
using System.Windows;
using System.Windows.Media;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.Common.UI
{
    public partial class AlwaysShowDialogWindow
    {
        public AlwaysShowDialogWindow()
        {
            InitializeComponent();
        }

        public AlwaysShowDialogWindow(string title, string text, bool alwaysShow, WindowType type = WindowType.Confirmation)
        {
            // ShowYesNoButtons raises no change notification, so _type is set before
            // InitializeComponent; a binding evaluated while the XAML loads then sees the final
            // value.
            _type = type;

            InitializeComponent();
            Title = title;
            Text = text;
            AlwaysShowCheckBox.IsChecked = alwaysShow;

            // Warning maps to the "Warning" image and Information to "Info"; Confirmation and any
            // other value fall through to "Help".
            var tempType = type switch
            {
                WindowType.Warning => "Warning",
                WindowType.Information => "Info",
                _ => "Help",
            };

            Icon = BindImageExtension.Get(tempType, 16, 16, null) as ImageSource;
        }

        public bool ShowYesNoButtons => _type == WindowType.Confirmation;

        /// <summary>
        /// Returns null when the checkbox is in its indeterminate state.
        /// </summary>
        public bool? AlwaysShow => AlwaysShowCheckBox.IsChecked;

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Closing without setting DialogResult makes WPF's ShowDialog return false, so the OK path
        /// reports false while still carrying the checkbox state back.
        /// </summary>
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Text dependency Properties

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AlwaysShowDialogWindow),
                                        new PropertyMetadata(null));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion

        /// <summary>
        /// With alwaysShow false, no window appears and true is returned, as if the user had said
        /// Yes. With it true, the dialog result is returned, and unchecking the box sets alwaysShow
        /// to false for the caller's next call.
        /// </summary>
        public static bool? ShowDialog(Window owner, string title, string text, ref bool alwaysShow, WindowType type = WindowType.Confirmation)
        {
            if (!alwaysShow)
            {
                return true;
            }

            var window = new AlwaysShowDialogWindow(title, text, alwaysShow, type)
            {
                Owner = owner
            };

            var result = window.ShowDialog();

            if (result != null)
            {
                // An indeterminate checkbox leaves the caller's flag unchanged.
                if (window.AlwaysShow != null)
                {
                    alwaysShow = window.AlwaysShow.Value;
                }
            }

            return result;
        }

        private readonly WindowType _type;
    }
}
