using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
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
    }
}
