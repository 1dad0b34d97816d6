/*
 * Code-behind that only constructs the control; InitializeComponent, generated from the XAML,
 * creates and connects the declared elements.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Properties
{
    /// <summary>
    /// Interaction logic for PatternInformationView.xaml
    /// </summary>
    public partial class PatternInformationView : UserControl
    {
        public PatternInformationView()
        {
            InitializeComponent();
        }
    }
}
