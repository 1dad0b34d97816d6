using System.Windows;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    /// <summary>
    /// Interaction logic for DuplicateOffsetPresetsWindow.xaml
    /// </summary>
    public partial class DuplicateOffsetPresetsWindow : UniformWindow
    {
        /// <summary>
        /// The window's layout and bindings come from its XAML, with the presets context set by the
        /// dialog.
        /// </summary>
        public DuplicateOffsetPresetsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Accepts the edited presets; Cancel and the close button leave the dialog result false.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
