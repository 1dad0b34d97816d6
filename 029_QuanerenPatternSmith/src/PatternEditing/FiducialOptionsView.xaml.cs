/*
 * Code-behind for FiducialOptionsView; it only builds its XAML content and holds no logic.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.PatternEditing
{
    /// <summary>
    /// Interaction logic for FiducialOptionsView.xaml
    /// </summary>
    public partial class FiducialOptionsView : UserControl
    {
        public FiducialOptionsView()
        {
            InitializeComponent();
        }
    }
}
