/*
 * Holds no logic beyond its constructor, which builds the control's visual tree from the XAML
 * markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Properties
{
    /// <summary>
    /// Interaction logic for PatternCommonPropertiesView.xaml
    /// </summary>
    public partial class PatternCommonPropertiesView : UserControl
    {
        public PatternCommonPropertiesView()
        {
            InitializeComponent();
        }
    }
}
