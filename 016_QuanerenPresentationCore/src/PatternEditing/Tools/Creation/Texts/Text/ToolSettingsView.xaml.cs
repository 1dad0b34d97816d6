/*
 * Code-behind for the text tool's settings view; the constructor only calls InitializeComponent,
 * which builds the control tree declared in the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text
{
    /// <summary>
    /// Interaction logic for ToolSettingsView.xaml.
    /// </summary>
    public partial class ToolSettingsView : UserControl
    {
        #region Constructors

        public ToolSettingsView()
        {
            InitializeComponent();
        }

        #endregion

    }
}
