/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using Quaneren.PatternSmith.ToolPriority;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Properties
{
    /// <summary>
    /// Interaction logic for PatternPropertiesView.xaml
    /// </summary>
    public partial class PatternPropertiesView : UserControl
    {
        public PatternPropertiesView()
        {
            // Loads the XAML before anything else, so the named elements exist by the time the
            // control is used.
            InitializeComponent();
        }
    }
}
