/*
 * Code-behind for the window that PatternGenerationDialog.ShowDialog opens modally with the dialog
 * as its data context.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Templates.UI.Generation {
    /// <summary>
    /// Interaction logic for PatternGenerationWindow.xaml
    /// </summary>
    public partial class PatternGenerationWindow : UniformWindow {
        public PatternGenerationWindow() {
            InitializeComponent();
        }
    }
}
