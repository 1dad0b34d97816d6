/*
 * Code-behind only: the constructor calls InitializeComponent to load the XAML layout, and no
 * other behaviour is defined here.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Properties
{
    /// <summary>
    /// Interaction logic for PatternGradesView.xaml
    /// </summary>
    public partial class PatternGradesView : UserControl
    {
        public PatternGradesView()
        {
            InitializeComponent();
        }
    }
}
