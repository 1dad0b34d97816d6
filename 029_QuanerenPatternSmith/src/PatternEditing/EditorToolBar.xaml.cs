/*
 * Code-behind for the editor toolbar control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class EditorToolBar : UserControl
    {
        public EditorToolBar()
        {
            InitializeComponent();
        }
    }
}
