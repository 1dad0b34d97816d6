using System.Reflection;
using Quaneren.Common.UI.Security;
using Quaneren.Core;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// One line of the update notification: a product, a link, a message or a separator.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class BaseFeedItem : ObservableObject
    {
        internal BaseFeedItem(UpdateNotificationDialog owner)
        {
            Owner = owner;
        }

        public UpdateNotificationDialog Owner { get; }

        public RightsManagementUIBase Rights => Owner.Builder.Rights;

        protected string ProductIdToIconName(string productId)
        {
            return Owner.ProductIdToIconName(productId);
        }
    }
}
