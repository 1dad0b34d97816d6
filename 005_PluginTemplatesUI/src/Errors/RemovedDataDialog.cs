using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Templates.Engine;

namespace Plugin.Templates.UI.Errors {
    /// <summary>
    /// Tells the user what a template check removed: the variables (grouped as Variables or Parameters,
    /// with the reason) and the patterns that lost controls or groups. Data context of RemovedDataWindow.
    /// </summary>
    public sealed class RemovedDataDialog {
        private RemovedDataDialog(TemplateErrorResult errors) {
            var variables = new ListCollectionView(errors.RemovedVariables.Select(v => new RemovedVariable(v)).ToList());
            variables.GroupDescriptions?.Add(new PropertyGroupDescription(nameof(RemovedVariable.GroupName)));
            RemovedVariables = variables;
            RemovedPatterns = errors.PatternErrors.Where(p => p.AnyDataRemoved).Select(p => new RemovedPatternData(p)).ToList();
        }

        public ListCollectionView RemovedVariables { get; }

        public IReadOnlyList<RemovedPatternData> RemovedPatterns { get; }

        public bool HasRemovedVariables => !RemovedVariables.IsEmpty;

        public bool HasRemovedPatterns => RemovedPatterns.Any();

        public static void ShowDialog(Window owner, TemplateErrorResult errors) {
            var window = new RemovedDataWindow {
                DataContext = new RemovedDataDialog(errors),
                Owner = owner
            };
            window.ShowDialog();
        }
    }
}
