// Stand-in for the Actipro RibbonWindowTitleBarText primitive, which no registry serves: the title
// text part of a RibbonWindow's template.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
    public class RibbonWindowTitleBarText : ContentControl
    {
        public RibbonWindowTitleBarText()
        {
            Focusable = false;
            IsTabStop = false;
        }
    }
}
