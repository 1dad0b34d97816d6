using System.Windows.Controls;

namespace Quaneren.CadShotVision.Screens
{
    /// <summary>
    /// The editor screen's view: the screen's editor, filling the space.
    /// </summary>
    public partial class EditorScreenView : UserControl
    {
        public EditorScreenView()
        {
            InitializeComponent();
        }
    }
}
