/*
 * Code-behind for the tool's settings user control; its constructor only loads the XAML content.
 */
using Quaneren.Presentation.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Length
{
    public partial class ToolSettingsView : UserControl
    {
        public ToolSettingsView()
        {
            InitializeComponent();
        }
    }
}
