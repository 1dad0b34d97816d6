/*
 * Help model for the main window. From the given ribbon manager it creates the Support entry, and
 * it also builds product details for the assembly holding this class and company details.
 */
using Quaneren.Presentation.Core.RibbonInterface;
using Quaneren.Common.UI.About;
using System.Reflection;

namespace Quaneren.PartLibrary.Help
{
    public class Help
    {
        public Help(RibbonManager ribbonManager)
        {
            Support = new Support(ribbonManager);
            AboutProduct = new AboutProduct(Assembly.GetExecutingAssembly(), false);
            AboutCompany = new AboutCompany();
        }

        public Support Support { get; }

        public AboutProduct AboutProduct { get; }

        public AboutCompany AboutCompany { get; }
    }
}
