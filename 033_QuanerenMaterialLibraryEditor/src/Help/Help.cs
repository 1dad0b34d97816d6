using System.Reflection;
using Quaneren.Common.UI.About;

namespace Quaneren.MaterialLibrary.Editor.Help
{
    /// <summary>
    /// Product and company information for the help UI.
    /// </summary>
    public class Help
    {
        public Help()
        {
            // Product information is read from this assembly.
            AboutProduct = new AboutProduct(Assembly.GetExecutingAssembly(), false);
            AboutCompany = new AboutCompany();
        }

        public AboutProduct AboutProduct { get; }

        public AboutCompany AboutCompany { get; }
    }
}
