/*
 * Code-behind for the part browser user control; the constructor only calls InitializeComponent,
 * which loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    /// <summary>
    /// Interaction logic for PartBrowserView.xaml
    /// </summary>
    public partial class PartBrowserView : UserControl
    {
        public PartBrowserView()
        {
            InitializeComponent();
        }
    }
}
