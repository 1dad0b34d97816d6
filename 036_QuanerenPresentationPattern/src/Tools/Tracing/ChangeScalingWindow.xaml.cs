using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
    public partial class ChangeScalingWindow : UniformWindow
    {
        public ChangeScalingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus is set once content is rendered so the distance can be typed at once.
        /// </summary>
        private void ChangeScalingWindow_OnContentRendered(object sender, EventArgs e)
        {
            DistanceTextBox.Focus();
        }

        /// <summary>
        /// The typed distance is written to the dialog before it closes, as the box may still have
        /// the focus; Cancel and the close button leave the dialog result false.
        /// </summary>
        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            DistanceTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            DialogResult = true;
        }
    }
}
