/*
 * Code-behind for a WPF user control whose layout comes from its paired XAML markup.
 */
namespace Quaneren.MaterialLibrary.Server.Views {
    
    
    /// <summary>
    /// BackupView
    /// </summary>
    public partial class BackupView : global::System.Windows.Controls.UserControl {
        
        public BackupView() {
            // Builds the markup's elements; code must not touch named controls before this call.
            InitializeComponent();
        }
    }
}
