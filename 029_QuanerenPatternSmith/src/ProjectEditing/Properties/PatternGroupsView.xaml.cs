/*
 * Gives the XAML-declared control a constructor that loads its markup, with nothing else defined
 * in code.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Properties
{
    /// <summary>
    /// Interaction logic for PatternGroupsView.xaml
    /// </summary>
    public partial class PatternGroupsView : UserControl
    {
        public PatternGroupsView()
        {
            InitializeComponent();
        }
    }
}
