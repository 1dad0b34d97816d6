/*
 * Code-behind for a user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Notches
{
    public partial class ItemView : UserControl
    {
        public ItemView()
        {
            InitializeComponent();
        }
    }
}
