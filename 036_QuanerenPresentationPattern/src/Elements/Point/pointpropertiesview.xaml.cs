using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    /// <summary>
    /// Interaction logic for PointPropertiesView.xaml
    /// </summary>
    public partial class PointPropertiesView : UserControl
    {
        /// <summary>
        /// Класс <see cref="PointPropertiesView"/>
        /// </summary>
        public PointPropertiesView()
        {
            // Loads the empty XAML layout; this view adds no controls or logic of its own.
            InitializeComponent();
        }
    }
}
