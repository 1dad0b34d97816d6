/*
 * Code-behind for the selector settings view: its constructor only loads the XAML-defined content.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors
{
    using System.Windows.Controls;

    /// <summary>Interaction logic for SelectorSettingsView.xaml</summary>
    public partial class SelectorSettingsView
    {
        public SelectorSettingsView()
        {
            InitializeComponent();
        }
    }
}
