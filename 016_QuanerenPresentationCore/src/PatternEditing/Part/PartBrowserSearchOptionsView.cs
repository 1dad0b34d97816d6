/*
 * A user control holding the part browser's search options.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    public partial class PartBrowserSearchOptionsView : UserControl
    {
        public PartBrowserSearchOptionsView()
        {
            InitializeComponent();    
        }
    }
}
