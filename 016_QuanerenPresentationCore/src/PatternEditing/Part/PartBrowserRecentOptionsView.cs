/*
 * A user control holding the part browser's recent-parts options.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    public partial class PartBrowserRecentOptionsView : UserControl
    {
        public PartBrowserRecentOptionsView()
        {
            InitializeComponent();    
        }
    }
}
