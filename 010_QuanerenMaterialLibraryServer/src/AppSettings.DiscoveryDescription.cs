/*
 * Discovery description setting that raises a plain EventHandler in addition to property-change
 * notification.
 */
using System;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        private string _discoveryDescription = DiscoveryDescriptionDefault;

        public event EventHandler DiscoveryDescriptionChanged;

        public string DiscoveryDescription
        {
            get => _discoveryDescription;
            set
            {
                Set(() => DiscoveryDescription, ref _discoveryDescription, value);
                // Raised after every assignment, whether or not Set found that the value changed.
                DiscoveryDescriptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
