/*
 * Lazily creates the Support, AboutProduct and AboutCompany objects, building each on first access
 * and reusing it afterwards. A ribbon manager is required at construction and is passed on to
 * Support.
 */
using System;
using System.Reflection;
using Quaneren.Common.UI.About;
using Quaneren.Presentation.Core.RibbonInterface;

namespace Plugin.Slicer.Help
{
    public class Help
    {
        private readonly RibbonManager _ribbonManager;

        private Support _support;
        private AboutProduct _aboutProduct;
        private AboutCompany _aboutCompany;

        public Help(RibbonManager ribbonManager)
        {
	        _ribbonManager = ribbonManager ?? throw new ArgumentNullException(nameof(ribbonManager));
        }

        public Support Support => _support ?? (_support = new Support(_ribbonManager));

        /// <summary>
        /// Product details are read from the executing assembly, which is the assembly that
        /// contains this class.
        /// </summary>
        public AboutProduct AboutProduct => _aboutProduct ?? (_aboutProduct = new AboutProduct(Assembly.GetExecutingAssembly(), true));

        public AboutCompany AboutCompany => _aboutCompany ?? (_aboutCompany = new AboutCompany());
    }
}
