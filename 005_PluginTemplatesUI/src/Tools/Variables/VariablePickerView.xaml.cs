using System.Windows.Automation;
using System.Windows.Controls;
using Quaneren.Presentation.Core;

namespace Plugin.Templates.UI.Tools.Variables
{
    public partial class VariablePickerView : UserControl
    {
        public VariablePickerView()
        {
            // Loads the XAML-defined content.
            InitializeComponent();
        }
    }
}
