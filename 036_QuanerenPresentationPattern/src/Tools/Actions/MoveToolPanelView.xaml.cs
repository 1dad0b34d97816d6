/*
 * Code-behind that only loads the move tool's panel markup.
 */
namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public partial class MoveToolPanelView
    {
        public MoveToolPanelView()
        {
            InitializeComponent();
        }
    }
}
