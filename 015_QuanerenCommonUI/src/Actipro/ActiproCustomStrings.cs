/*
 * Replaces built-in UI strings of the Actipro Shared, Docking and Ribbon libraries with text from
 * the project's ActiproResources file. Initialize walks each library's string-name enum, uses
 * every member name as a resource key and hands each value found to that library's
 * SetCustomString.
 */
using ActiproSoftware.Products.Shared;
using System;
using System.Text;

namespace Quaneren.Common.UI.Actipro
{
    public static class ActiproCustomStrings
    {
        private static void ApplyCustomStrings<T>(Action<string, string> action)
        {
            foreach (var name in Enum.GetNames(typeof(T)))
            {
                string value = Properties.ActiproResources.ResourceManager.GetString(name);
                // Missing or blank entries are skipped, so the library keeps its own text for
                // those names.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    action.Invoke(name, value);
                }
            }
        }

        public static void Initialize()
        {
            ApplyCustomStrings<ActiproSoftware.Products.Shared.SRName>(SR.SetCustomString);
            ApplyCustomStrings<ActiproSoftware.Products.Docking.SRName>(ActiproSoftware.Products.Docking.SR.SetCustomString);
            ApplyCustomStrings<ActiproSoftware.Products.Ribbon.SRName>(ActiproSoftware.Products.Ribbon.SR.SetCustomString);
        }
    }
}
