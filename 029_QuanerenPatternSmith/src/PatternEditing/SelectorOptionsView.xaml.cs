/*
 * Code-behind for the selector options view, which only loads its XAML-defined content.
 */
using System.Windows.Controls;
using System.Windows;

namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class SelectorOptionsView : UserControl
    {
        public SelectorOptionsView()
        {
            InitializeComponent();
        }

    }
}
