/*
 * Bundles the plugin's help content: a Support object bound to the ribbon manager, product
 * information taken from the executing assembly, and company information.
 */
using Quaneren.Common.UI.About;
using Quaneren.Presentation.Core.RibbonInterface;
using System.Reflection;

namespace Plugin.Revolver.Help
{
	public class Help
	{
		#region Public Interface
		public Help(RibbonManager ribbonManager)
		{
			Support = new Support(ribbonManager);
			AboutProduct = new AboutProduct(Assembly.GetExecutingAssembly(), true);
			AboutCompany = new AboutCompany();
		}

	    public Support Support { get; }

		public AboutProduct AboutProduct { get; }
		public AboutCompany AboutCompany { get; }
		#endregion
	}
}
