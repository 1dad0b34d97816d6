using Quaneren.Presentation.Core;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Implements the notch creation panel interaction logic.
    /// </summary>
    public partial class FreeHandSingleNotchCreationToolPanelView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FreeHandSingleNotchCreationToolPanelView"/>.
        /// </summary>
        public FreeHandSingleNotchCreationToolPanelView()
        {
            // Loads the panel's distance text box and accept button from the XAML.
            InitializeComponent();
        }
    }
}
