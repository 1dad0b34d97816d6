/*
 * Code-behind that only loads the thin tool's panel markup.
 */
namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public partial class ThinToolPanelView
    {
        public ThinToolPanelView()
        {
            InitializeComponent();
        }
    }
}
