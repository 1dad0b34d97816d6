/*
 * Decides whether template generation may proceed by asking the rights manager about this plugin,
 * and shows an error dialog when it refuses. The plugin id comes from the assembly's
 * GuidAttribute, and generation is blocked when that id parses, the plugin is not available and no
 * trial uses remain.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Security;
using Plugin.Templates.UI.Composition;
using Plugin.Templates.UI.Properties;

namespace Plugin.Templates.UI.Generation
{
    public static class TemplatesGenerationRightsHelper
    {
        public static bool CheckRights(RightsManagementBase rightsManagement, Window owner = null)
        {
            try
            {
                // First throws when the assembly has no GuidAttribute, and the catch below turns
                // that into a false result.
                var pluginId = Assembly.GetExecutingAssembly().GetCustomAttributes(false).OfType<GuidAttribute>().First().Value;
                // An id that does not parse as a Guid skips the check and falls through to true.
                if (Guid.TryParse(pluginId, out var id) && 
                    !rightsManagement.IsPluginAvailable(id) &&
                    rightsManagement.RemainingTrialUses(id, 5) == 0)
                {
                    // Without an owner, the templates window becomes the dialog's parent.
                    UniformMessageBox.ShowError(owner ?? ApplicationContainer.TemplatesWindow,
                        Resources.GenerateErrorNoTrials, MessageBoxButton.OK, null);
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure during the check denies generation without showing a message.
                return false;
            }

            return true;
        }
    }
}
