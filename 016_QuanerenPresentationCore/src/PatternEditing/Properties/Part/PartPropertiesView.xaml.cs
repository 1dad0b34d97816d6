/*
 * Code-behind for a XAML user control that only loads its markup.
 */
using System.Windows.Controls;


namespace Quaneren.Presentation.Core.PatternEditing.Properties.Part
{
    public partial class PartPropertiesView : UserControl
    {
        public PartPropertiesView()
        {
            InitializeComponent();
        }
    }
}
