/*
 * Code-behind for a WPF user control whose constructor does nothing but load its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches
{
    public partial class ToolSettingsView : UserControl
    {
        public ToolSettingsView()
        {
            InitializeComponent();
        }
    }
}
