/*
 * Code-behind for the ProcessToolNumber control; the constructor only loads its XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quaneren.PatternSmith.ToolPriority
{
    /// <summary>
    /// Interaction logic for ProcessToolNumber.xaml
    /// </summary>
    public partial class ProcessToolNumber : UserControl
    {
        public ProcessToolNumber()
        {
            InitializeComponent();
        }
    }
}
