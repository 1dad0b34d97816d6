/*
 * Window whose layout comes from RemovedDataWindow.xaml; RemovedDataDialog.ShowDialog creates it,
 * sets its owner and data context, and shows it modally.
 */
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Templates.UI.Errors
{
    /// <summary>
    /// Interaction logic for RemovedDataWindow.xaml
    /// </summary>
    public partial class RemovedDataWindow : UniformWindow
    {
        public RemovedDataWindow()
        {
            InitializeComponent();
        }
    }
}
