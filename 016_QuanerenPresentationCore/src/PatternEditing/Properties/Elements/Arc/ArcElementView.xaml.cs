using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Arc
{
    /// <summary>
    /// Interaction logic for ArcElementView.xaml
    /// </summary>
    public partial class ArcElementView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArcElementView"/> class.
        /// </summary>
        public ArcElementView()
        {
            // Loads the layout defined in the XAML.
            this.InitializeComponent();
        }
    }
}
