/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Converters;

namespace Quaneren.Presentation.Core.UndoRedo {
    /// <seealso cref="System.Windows.Controls.UserControl" />
    public partial class ReportsView : UserControl {
        public ReportsView() {
            InitializeComponent();
        }
    }
}
