using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    /// <summary>
    /// Interaction logic for PointGeometryView.xaml
    /// </summary>
    public partial class PointGeometryView : UserControl
    {
        /// <summary>
        /// Класс <see cref="PointGeometryView"/>
        /// </summary>
        public PointGeometryView()
        {
            // Loads the XAML, which creates the private shared group panel; it must run before any
            // code touches that panel.
            InitializeComponent();
        }
    }
}
