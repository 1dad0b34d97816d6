using System.Windows.Controls;

namespace Quaneren.Presentation.Core.UndoRedo {
    /// <summary>
    /// Interaction logic for ReportsViewItem.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    public partial class ReportsViewItem : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportsViewItem"/> class.
        /// </summary>
        public ReportsViewItem() {
            // Loads the XAML markup; named child elements stay null until this has run.
            InitializeComponent();
        }
    }
}
