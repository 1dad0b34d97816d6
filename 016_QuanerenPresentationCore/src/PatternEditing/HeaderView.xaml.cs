using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// Logique d'interaction pour HeaderView.xaml
    /// </summary>
    public partial class HeaderView : UserControl
    {
        public HeaderView()
        {
            // InitializeComponent loads the XAML markup; named elements stay null until it has
            // run.
            InitializeComponent();
        }
    }
}
