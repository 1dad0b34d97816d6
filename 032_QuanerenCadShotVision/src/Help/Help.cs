/*
 * Groups the objects the help area binds to: support, activation, product info and company info.
 * Each is created on its first property read, and every later read returns the same instance.
 */
using Quaneren.Common.UI.About;
using Quaneren.CadShotVision.Security;
using Quaneren.Presentation.Core;
using Quaneren.Common.UI.Security;
using Quaneren.Core;

namespace Quaneren.CadShotVision.Help
{
    public class Help
    {
        private Support _support;

        public Support Support
        {
            get { return _support ?? (_support = new Support()); }
        }

        private global::Quaneren.Common.UI.Security.Activation _activation;

        public global::Quaneren.Common.UI.Security.Activation Activation
        {
            // Activation is built with the management rights from this application's security
            // namespace.
            get { return _activation ?? (_activation = new global::Quaneren.Common.UI.Security.Activation(Rights.Management)); }
        }

        private AboutProduct _aboutProduct;

        public AboutProduct AboutProduct
        {
            get { return _aboutProduct ?? (_aboutProduct = new AboutProduct(true)); }
        }

        private AboutCompany _aboutCompany;

        public AboutCompany AboutCompany
        {
            get { return _aboutCompany ?? (_aboutCompany = new AboutCompany()); }
        }
    }
}
