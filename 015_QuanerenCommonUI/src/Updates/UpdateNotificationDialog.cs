using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// View model of the update notification window: the feed's products with their links and
    /// messages, and when to be reminded again.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class UpdateNotificationDialog : ObservableObject, IServiceProvider
    {
        private ReminderFrequency _reminderFrequency;

        private UpdateNotificationDialog(UpdateNotificationBuilder builder, UpdateInfo updateInfo, UpdateFeed updateFeed, bool checkUpdatesRequest)
        {
            Builder = builder;
            Title = checkUpdatesRequest ? UpdateManagerResources.ProductUpdates : UpdateManagerResources.QueryUpdateTitle;
            _reminderFrequency = Enum.IsDefined(typeof(ReminderFrequency), updateInfo.NotificationDays)
                ? (ReminderFrequency)updateInfo.NotificationDays
                : ReminderFrequency.NextStart;

            var items = new List<BaseFeedItem>();
            foreach (var product in updateFeed.Products)
            {
                if (items.Count > 0)
                {
                    items.Add(new SeparatorFeedItem(this));
                }
                items.Add(new ProductFeedItem(this, product));
                items.AddRange(product.Links.Select(l => new LinkFeedItem(this, l, product)));
                items.AddRange(product.Messages.Select(m => new MessageFeedItem(this, m)));
            }
            FeedItems = items.AsReadOnly();
        }

        public UpdateNotificationBuilder Builder { get; }

        public string Title { get; }

        public ReadOnlyCollection<BaseFeedItem> FeedItems { get; }

        /// <summary>
        /// Each reminder choice with its text; the enum's descriptions are the resource keys.
        /// </summary>
        public IEnumerable<KeyValuePair<ReminderFrequency, string>> ReminderFrequencies =>
            Enum.GetValues(typeof(ReminderFrequency)).Cast<ReminderFrequency>().Select(f => new KeyValuePair<ReminderFrequency, string>(f,
                UpdateManagerResources.ResourceManager.GetString(typeof(ReminderFrequency).GetField(f.ToString()).GetCustomAttribute<DescriptionAttribute>().Description)));

        public ReminderFrequency ReminderFrequency
        {
            get => _reminderFrequency;
            set => Set(() => ReminderFrequency, ref _reminderFrequency, value);
        }

        /// <summary>
        /// The icon the builder names for the product, else the application's own for its product,
        /// else the application's image.
        /// </summary>
        internal string ProductIdToIconName(string productId)
        {
            if (Builder.ProductIdToIconName != null && productId != null && Builder.ProductIdToIconName.TryGetValue(productId, out var iconName))
            {
                return iconName;
            }
            if (Builder.Rights is IRightsManagementWithUpdates rights && rights.UpdateProductId == productId)
            {
                return rights.ApplicationIconName;
            }
            return Builder.Rights.ImageName;
        }

        /// <summary>
        /// Shows the notification and records it: the next one comes after the chosen reminder
        /// time.
        /// </summary>
        public static void Show(UpdateNotificationBuilder builder, UpdateInfo updateInfo, UpdateFeed updateFeed, bool checkUpdatesRequest = false)
        {
            var dialog = new UpdateNotificationDialog(builder, updateInfo, updateFeed, checkUpdatesRequest);
            var window = new UpdateNotificationWindow
            {
                DataContext = dialog,
                Owner = builder.Owner
            };
            window.ShowDialog();

            updateInfo.NotificationDays = (int)dialog.ReminderFrequency;
            updateInfo.LastNotification = DateTime.Now;
        }

        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
