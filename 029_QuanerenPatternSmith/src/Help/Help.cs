/*
 * Groups the four parts of the help area so that one object can expose them for binding. Support
 * is built on the given ribbon manager and activation on the management rights value.
 * About-product and about-company information are also included. Each part is created once in the
 * constructor and is read-only after that.
 */
using System;
using Quaneren.Common.UI.About;
using Quaneren.Common.UI.Security;
using Quaneren.Presentation.Core.RibbonInterface;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Security;

#pragma warning disable CA1822 // Convert to SingleTon
#pragma warning disable CA1031 // Do not catch general exception types
namespace Quaneren.PatternSmith.Help
{
    public class Help
    {
        public Help(RibbonManager ribbonManager)
        {
            Support = new Support(ribbonManager);
            Activation = new Activation(Rights.Management);
            AboutProduct = new AboutProduct(true);
            AboutCompany = new AboutCompany();
        }

        public Support Support { get; }
        public Activation Activation { get; }
        public AboutProduct AboutProduct { get; }
        public AboutCompany AboutCompany { get; }
    }
}
