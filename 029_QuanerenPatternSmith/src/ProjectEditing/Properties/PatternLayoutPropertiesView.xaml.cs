/*
 * Adds no code of its own to the XAML-declared user control; construction simply loads the markup
 * via InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Properties
{
    /// <summary>
    /// Interaction logic for PatternLayoutPropertiesView.xaml
    /// </summary>
    public partial class PatternLayoutPropertiesView : UserControl
    {
        public PatternLayoutPropertiesView()
        {
            InitializeComponent();
        }
    }
}
