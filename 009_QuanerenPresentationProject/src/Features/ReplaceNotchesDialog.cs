/*
 * Opens the notch replacement dialog for a set of patterns. It gathers every notch on the
 * patterns' continuous entities. When there are none, it shows an information message and returns
 * false. Otherwise it runs the modal window and hands back the context's notch mapping only when
 * the user confirms.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Plotting;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project.Features
{
    public static class ReplaceNotchesDialog
    {
        public static bool ShowDialog(IEnumerable<Pattern> patterns, ToolMap toolMap, IPresentationSettingsSource settingsSource, out IReadOnlyDictionary<Notch, Notch> results)
        {
            // The query creates one NotchProperties per notch, paired with its owning entity and
            // the tool map. ToList runs the query once, so the empty check and the context see the
            // same items.
            var list = (from pattern in patterns
                        from entity in pattern.Entities.OfType<ContinuousEntity>()
                        from n in entity.DynamicEntities.OfType<Notch>()
                        select new NotchProperties(n, entity, toolMap)).ToList();

            if (!list.Any())
            {
                UniformMessageBox.ShowInformation(Application.Current.MainWindow, Properties.Resources.NoNotchesOnPatterns);
                results = null;
                return false;
            }

            var context = new ReplaceNotchesWindowContext(settingsSource, list, toolMap);

            var window = new ReplaceNotchesWindow {DataContext = context, Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner};
            var dialogResult = window.ShowDialog();
            // A null dialog result counts as cancel. The results argument is null whenever the
            // method returns false.
            results = dialogResult ?? false ? context.GetNotches() : null;
            return dialogResult ?? false;
        }
    }
}
