/*
 * Exposes the autonesting and forge settings of the shared AppSettings.Default instance. Turning
 * autonesting on is allowed only when the IsForgeAutoNestingUnlocked right is granted.
 */
using Quaneren.Core.Nesting;
using Quaneren.Nesting.Settings;

namespace Workflow.Preferences
{
    public class AutoNestingContext
    {
        public AppSettings Settings => AppSettings.Default;

        public AutonestSettings AutonestSettings
        {
            get { return Settings.AutonestSettings; }
        }

        public ForgeSettings ForgeSettings
        {
            get { return Settings.ForgeSettings; }
        }

        public bool EnableAutonesting
        {
            get
            {
                return Settings.EnableAutonesting;
            }
            set
            {
                // Only enabling is checked, so turning autonesting off is always stored. When the
                // right is missing, a dialog is shown and the stored setting stays as it was.
                if (value)
                {
                    if (!Security.Rights.Management.IsForgeAutoNestingUnlocked)
                    {
                        Security.Rights.Management.ForgeAutoNestingNotAvailableDialog(null);
                        return;
                    }
                }


                Settings.EnableAutonesting = value;
            }
        }
    }
}
