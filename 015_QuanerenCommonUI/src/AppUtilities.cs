/*
 * Static helpers shared by the UI programs: a startup check that stops the program when rendering
 * hardware is below the minimum feature level, a text dump of an undo/redo operation list, culture
 * setup from UI settings, thin wrappers over window placement and saving, and a reflection pass
 * that moves loaded resource classes to a new culture. The helpers hold no state of their own;
 * they only write the process-wide current cultures and the static Culture properties of resource
 * classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Security;

namespace Quaneren.Common.UI
{
    public static class AppUtilities
    {
        #region Constants

        public const int TabSpaceCount = 4;

        #endregion

        #region Public methods

        /// <summary>
        /// Returns quietly when the feature level is met; otherwise shows a blocking error box and
        /// then throws, so the caller's startup never goes past this call.
        /// </summary>
        public static void CheckRenderingHardware(string programName)
        {
            if (Canvas.HasMinimumFeatureLevel())
                return;

            MessageBox.Show(string.Format(Properties.Resources.MinRequirementsNotMet, programName),
                            Properties.Resources.MinimumRequirements, MessageBoxButton.OK, MessageBoxImage.Hand);

            throw new InvalidProgramException();
        }

        public static string GetSpaces(int count) => new string(' ', count);

        /// <summary>
        /// Writes the header indented by one space, then one line per operation, or "(Empty)" for
        /// an empty list. Example: header "Undo" and one operation titled "Move" with Details
        /// "a\r\nb" give " Undo", "    Move (class name)", "        a", "        b".
        /// </summary>
        public static void WriteUndoRedoStack(StreamWriter writer, string header, IList<Operation> operations)
        {
            writer.WriteLine(" {0}", header);

            if (operations.Count == 0)
            {
                writer.WriteLine(GetSpaces(TabSpaceCount) + "(Empty)");
            }
            else
            {
                foreach (Operation operation in operations)
                {
                    writer.WriteLine(GetSpaces(TabSpaceCount) + operation.Report.Title +
                                     " (" + TypeDescriptor.GetClassName(operation.Report) + ")");

                    if (!string.IsNullOrWhiteSpace(operation.Report.Details))
                    {
                        // Splitting on '\n' leaves a trailing '\r' on CRLF lines such as "a\r";
                        // TrimEnd strips it before writing.
                        foreach (string m in operation.Report.Details.Split('\n'))
                            writer.WriteLine(GetSpaces(2 * TabSpaceCount) + m.TrimEnd('\n', '\r'));
                    }
                }
            }
        }

        public static void InitializeLocale(UiSettingsBase settings)
        {
            // A null settings object leaves both current cultures unchanged.
            if (settings == null)
                return;

            // Builds a user-overridable copy of the current culture so that only the decimal digit
            // count changes, taken from the digit count stored for the selected length units.
            CultureInfo.CurrentCulture = new CultureInfo(CultureInfo.CurrentCulture.Name, true)
            {
                NumberFormat =
                {
                    NumberDecimalDigits = (int) settings.LengthUnitsDigitCount[settings.LengthUnits]
                }
            };

            // A blank UiCulture setting falls back to the culture of the installed operating
            // system UI.
            CultureInfo.CurrentUICulture = string.IsNullOrWhiteSpace(settings.UiCulture) ? CultureInfo.InstalledUICulture : new CultureInfo(settings.UiCulture);
        }

        public static void SetupWindow(Window window, ISettingsBase settings, 
                                       Point? defaultLocation = null, bool maximizeOnLoad = true)
        {
            window.SetupWindow(settings, defaultLocation, maximizeOnLoad, false, true, false);
        }

        public static void SaveWindowState(Window window, ISettingsBase settings)
        {
            window.SetWindowState(settings);
        }

        public static void ChangeCulture(CultureInfo info)
        {
            // Only the first type per assembly whose full name ends in "Resources" or "ActiveHelp"
            // is switched; further matching types in the same assembly keep their culture.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type resourceClass = assembly.GetTypes().FirstOrDefault(t =>
                    t.FullName != null && (t.FullName.EndsWith("Resources") || t.FullName.EndsWith("ActiveHelp")));

                if (resourceClass == null)
                    continue;

                PropertyInfo resourceCulture = resourceClass.GetProperty("Culture", typeof(CultureInfo));
                // Culture is set as a static property, hence the null target; a matching type
                // without such a property is skipped.
                resourceCulture?.SetValue(null, info);
            }

            // These two resource classes are set by name, whatever the assembly scan found.
            SecurityStrings.Culture = info;
            Core.Properties.Units.Culture = info;
        }

        #endregion
    }
}
