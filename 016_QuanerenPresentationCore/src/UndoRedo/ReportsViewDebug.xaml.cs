/*
 * Code-behind for another WPF user control; its constructor does nothing beyond loading its markup
 * with InitializeComponent.
 */
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.UndoRedo {
    /// <summary>
    /// Interaction logic for ReportsViewDebug.xaml
    /// </summary>
    public partial class ReportsViewDebug : UserControl {
        public ReportsViewDebug() {
            InitializeComponent();
        }
    }
}
