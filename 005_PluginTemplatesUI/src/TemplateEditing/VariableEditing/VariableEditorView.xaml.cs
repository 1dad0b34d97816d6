/*
 * Code-behind for the VariableEditorView user control; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Plugin.Templates.UI.TemplateEditing.VariableEditing
{
    /// <summary>
    /// Interaction logic for VariableEditorView
    /// </summary>
    public partial class VariableEditorView : UserControl
    {
        public VariableEditorView()
        {
            InitializeComponent();
        }
    }
}
