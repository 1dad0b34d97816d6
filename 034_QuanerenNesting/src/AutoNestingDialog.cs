/*
 * Static entry points that open the automatic nesting window for the Scapos, NestFab and Forge
 * engines. Each builds the engine's view model, wraps it in an AutoNestingWindowContext, and shows
 * it modally over the application's main window. After the window closes, each saves the window
 * state and copies the time limit and its unit back into the shared IAutoNestSettings. The Scapos
 * and Forge paths then add or remove the engine's settings on the project according to
 * SaveSettingsToProject. The NestFab path returns the result read from the external program
 * instead.
 */
using static Quaneren.Nesting.AutoNest;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Nesting.Forge;
using Quaneren.Nesting.NestFab;
using Quaneren.Nesting.NestFab.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Quaneren.Nesting
{
    public static class AutoNestingDialog
    {
        /// <summary>
        /// Writing these back lets the next dialog start with the limit the user last chose, since
        /// AutoNestingBase reads both values in its constructor.
        /// </summary>
        private static void UpdateAutoNestSettings(AutoNestingBase context, IAutoNestSettings settings)
        {
            settings.SelectedMaximumDurationUnits = context.SelectedMaximumDurationUnits;
            settings.MaximumDuration = context.MaximumDuration;
        }

        /// <summary>
        /// Changes the caller's ForgeSettings object in place, whether or not a run started.
        /// </summary>
        private static void UpdateForgeSettings(AutoNestingForge context, ForgeSettings settings)
        {
            settings.AllowVerticalFlip = context.AllowVerticalFlip;
            settings.EnablePlacementGroups = context.EnablePlacementGroups;
            settings.EnableGroupMixing = context.EnableGroupMixing;
            settings.GroupMixCount = context.GroupMixCount;
            settings.EnableMultiPlyNesting = context.EnableMultiPlyNesting;
            settings.MaximumPlies = context.MaximumPlies;
            settings.MultiPlyNestingType = context.MultiPlyNestingType;
            settings.MultiPlyNestWidth = context.MultiPlyNestWidth;
        }

        public static void ShowScaposDialog(int scaposVersion, string projectArchiveFile, PresentationProject project, IEnumerable<Pattern> enumerablePatterns, RectangularBounds bounds, 
            IAlignmentManager alignmentManager, Axis snappingAxes, NonnegativeDouble edgeSpacing,
            NonnegativeDouble copySpacing, INestSettings nestSettings, IAutoNestSettings autoNestSettings, ScaposSettings settings, 
            LengthUnits lengthUnits, ScaposResultHandler resultHandler, ScaposInitializeFeature initialize)
        {
            // Materialised once so the view model and the validation below see the same list.
            var patterns = enumerablePatterns.ToList();
            var context = new AutoNestingScapos(scaposVersion, project, patterns, bounds, alignmentManager, snappingAxes, edgeSpacing, copySpacing, autoNestSettings, nestSettings, settings, resultHandler,
                initialize);
            // On failed validation the method returns before any window is shown, so neither the
            // shared settings nor the project are changed.
            if (!context.ProjectValidForScaposNesting(project, patterns, snappingAxes, edgeSpacing))
            {
                return;
            }

            var settingsContext = new AutoNestingWindowContext(context);

            var window = new AutoNestingWindow
            {
                DataContext = settingsContext,
                Owner = System.Windows.Application.Current.MainWindow
            };
            window.SetupWindow(autoNestSettings);
            window.ShowDialog();
            window.SetWindowState(autoNestSettings);
            UpdateAutoNestSettings(context, autoNestSettings);
            // Settings are stored only when the box is ticked; otherwise any Scapos settings saved
            // earlier on the project are removed.
            if (settingsContext.Content.SaveSettingsToProject)
            {
                project.AddAutoNestSettings(settingsContext.Content.GetSettings());
            }
            else
            {
                project.RemoveAutoNestSettings(typeof(ScaposSettings));
            }
        }

        public static MyNestingResult ShowNestFabDialog(string projectArchiveFile, PresentationProject project, IEnumerable<Pattern> patterns, RectangularBounds bounds, IAlignmentManager alignmentManager, NonnegativeDouble edgeSpacing,
            NonnegativeDouble copySpacing, INestSettings nestSettings, IAutoNestSettings settings, LengthUnits lengthUnits, string nestFabPath)
        {
            var context = new AutoNestingNestFab(project, patterns, bounds, alignmentManager, edgeSpacing, copySpacing, nestSettings, settings, lengthUnits, nestFabPath);
     
            var settingsContext = new AutoNestingWindowContext(context);

            var window = new AutoNestingWindow
            {
                DataContext = settingsContext,
                Owner = System.Windows.Application.Current.MainWindow
            };
            window.SetupWindow(settings);
            var result = window.ShowDialog() ?? false;
            window.SetWindowState(settings);
            UpdateAutoNestSettings(context, settings);
            // Returns the parsed result only when the window closed with true, which
            // AutoNestingNestFab requests after reading a result file; any other close, including
            // a null dialog result, gives null.
            return !result ? null : context.NestingResult;
        }

        public static bool ShowForgeDialog(PresentationProject project, IReadOnlyList<Pattern> patterns, RectangularBounds bounds, 
            IAlignmentManager alignmentManager, Axis snappingAxes, NonnegativeDouble edgeSpacing,
            NonnegativeDouble copySpacing, INestSettings nestSettings, IAutoNestSettings autoNestSettings, ForgeSettings settings, 
            LengthUnits lengthUnits, ForgeResultHandler resultHandler, UpdatePatternInfo updatePatternInfo)
        {
            var context = new AutoNestingForge(project, patterns, bounds, alignmentManager, snappingAxes, edgeSpacing, copySpacing, nestSettings, autoNestSettings, settings, lengthUnits, resultHandler,
                updatePatternInfo);

            var settingsContext = new AutoNestingWindowContext(context);

            var window = new AutoNestingWindow
            {
                DataContext = settingsContext,
                Owner = System.Windows.Application.Current.MainWindow
            };
            window.SetupWindow(autoNestSettings);
            var result = window.ShowDialog();
            window.SetWindowState(autoNestSettings);
            UpdateAutoNestSettings(context, autoNestSettings);
            UpdateForgeSettings(context, settings);
            // Same rule as the Scapos path, keyed on ForgeSettings.
            if (settingsContext.Content.SaveSettingsToProject)
            {
                project.AddAutoNestSettings(settingsContext.Content.GetSettings());
            }
            else
            {
                project.RemoveAutoNestSettings(typeof(ForgeSettings));
            }

            // Reports whether a run was started, however the window was closed.
            return context.HasStarted;
        }

    }
}
