/*
 * Code-behind whose constructor only loads the control's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// Interaction logic for CursorInformationView.xaml
    /// </summary>
    public partial class CursorInformationView : UserControl
    {
        public CursorInformationView()
        {
            InitializeComponent();
        }
    }
}
