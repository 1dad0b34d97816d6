using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.Security
{
    /// <summary>
    /// Asks for an activation key; <see cref="ActivationKeyDialog"/> is its data context and sends
    /// the request. The window closes once the request has been made.
    /// </summary>
    public partial class ActivationKeyWindow : UniformWindow
    {
        public ActivationKeyWindow()
        {
            InitializeComponent();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
