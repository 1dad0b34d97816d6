using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class ChangesLogView : UserControl
    {
        public ChangesLogView()
        {
            InitializeComponent();            
        }
    }
}
