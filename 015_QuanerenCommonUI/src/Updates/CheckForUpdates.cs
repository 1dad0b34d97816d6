/*
 * Offers a command that checks for updates on demand: it takes the application's active window,
 * shows an information message and stops if no network interface card is active, and otherwise
 * asks UpdateManager to query notifications now. The query uses a builder made by the rights
 * object from that window and the settings' query frequency.
 */
using System.Linq;
using System.Windows;
using Quaneren.Common.UI.Security;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.Command;

namespace Quaneren.Common.UI.Updates
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class CheckForUpdates : ObservableObject
    {
        private readonly RightsManagementWithUpdates _rights;
        private readonly IUpdateQuerySettings _settings;
        private RelayCommand _queryNotificationsCommand;

        public CheckForUpdates(RightsManagementWithUpdates rights, IUpdateQuerySettings settings)
        {
            _rights = rights;
            _settings = settings;
        }

        public string CheckForUpdatesTitle { get { return _rights.ReplaceAppTag(Properties.Resources.QueryTheQuanerenWebsiteForUpdates); } }

        /// <summary>
        /// Created on first access and then reused; it has no can-execute predicate, so it stays
        /// enabled.
        /// </summary>
        public RelayCommand QueryNotificationsCommand => _queryNotificationsCommand ?? (_queryNotificationsCommand = new RelayCommand(QueryNotifications));

        private void QueryNotifications()
        {
            // This is null when no window is active, and that null is passed on as the owner.
            var current = Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);

            // check network connections
            if (!Quaneren.Security.SystemInfo.AnyNetworkInterfaceCardsActive())
            {
                UniformMessageBox.ShowInformation(current, SecurityResources.NoNetworkError, null);
                return;
            }

            UpdateManager.QueryNotificationsNow(_rights.CreateBuilder(current, _settings.UpdateQueryFrequencySetting));
        }
    }
}
