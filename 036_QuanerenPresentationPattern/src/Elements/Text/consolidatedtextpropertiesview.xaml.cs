using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    /// <summary>
    /// Interaction logic for ConsolidatedTextPropertiesView.xaml
    /// </summary>
    public partial class ConsolidatedTextPropertiesView : UserControl
    {
        /// <summary>
        /// Класс <see cref="ConsolidatedTextPropertiesView"/>
        /// </summary>
        public ConsolidatedTextPropertiesView()
        {
            // Loads the empty XAML layout; this summary view adds no controls or logic of its own.
            InitializeComponent();
        }
    }
}
