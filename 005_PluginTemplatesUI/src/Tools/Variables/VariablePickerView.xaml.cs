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

        /// <summary>
        /// Only a name the user picks is handed to the picker. A search that drops the chosen name
        /// from the list clears the list's selection, and that must not clear the tool's variable.
        /// </summary>
        private void Variables_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1 && DataContext is VariablePicker picker)
            {
                picker.SelectedVariable = (string)e.AddedItems[0];
            }
        }
    }
}
