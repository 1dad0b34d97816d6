/*
 * Code-behind for a user control that only loads its XAML content in the constructor.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Notches
{
    public partial class SharedPropertiesView : UserControl
    {
        public SharedPropertiesView()
        {
            InitializeComponent();
        }
    }
}
