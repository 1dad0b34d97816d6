// Stand-in for the Actipro ribbon TabStrip primitive, which no registry serves: the panel of the
// ribbon's tab headers (015 HideRibbonTabs finds it and collapses it).
using System.Windows.Controls.Primitives;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
    public class TabStrip : TabPanel
    {
    }
}
