using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class EventLogView : UserControl
    {
        public EventLogView()
        {
            InitializeComponent();            
        }
    }
}
