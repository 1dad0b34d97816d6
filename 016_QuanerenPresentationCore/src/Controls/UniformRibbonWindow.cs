/*
 * A ribbon window that registers itself with `WindowScaleManager` on construction and unregisters
 * in `OnClosed`, before the base close handling runs.
 */
using System;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformRibbonWindow:RibbonWindow
    {
        public UniformRibbonWindow()
        {
            WindowScaleManager.RegisterWindow(this);
        }
        protected override void OnClosed(EventArgs e)
        {
            WindowScaleManager.UnregisterWindow(this);
            base.OnClosed(e);
        }

    }
}
