/*
 * Options page for printed graphics: it exposes the printed-graphics settings from
 * AppSettings.Default for binding, and its header text comes from the PrintedGraphics library's
 * own resources rather than the application's.
 */
using Quaneren.Presentation.Core.Data;
using Quaneren.PrintedGraphics.Properties;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    public class PrintedGraphics : OptionItemContext
    {
        /**************************************************************************/
        public IPrintedGraphicsSettings Settings
        {
            get {  return AppSettings.Default.PrintedGraphicsSettings; }
        }

        /**************************************************************************/
        public override string Header
        {
            get { return Resources.PrintShot; }
        }

        /**************************************************************************/
    }
}
