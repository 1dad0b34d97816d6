using System.Reflection;
using System.Windows;
using Quaneren.Common.UI.Security;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// Licence management of an application that also asks the update service for news of its
    /// product. The product is known to the service by its unlock product id unless the
    /// application names another, and shown with the application's image.
    /// </summary>
    public abstract class RightsManagementWithUpdates : RightsManagementUIBase, IRightsManagementWithUpdates
    {
        public virtual string UpdateProductId => UnlockProductId;

        public virtual string ApplicationIconName => ImageName;

        /// <summary>
        /// A builder for the update notifications of this application's product, at the version of
        /// the entry assembly.
        /// </summary>
        public UpdateNotificationBuilder CreateBuilder(Window owner, UpdateQueryFrequency frequency)
        {
            var builder = new UpdateNotificationBuilder(owner, this, frequency);
            builder.AddProductIdVersionAndIcon(UpdateProductId, UpdateManager.GetVersion(Assembly.GetEntryAssembly()), ApplicationIconName);
            return builder;
        }
    }
}
