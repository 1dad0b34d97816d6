/*
 * Decides which patterns may be removed. If the setting to show the dialog is off, every pattern
 * is accepted. Otherwise only entries flagged PromptForRemoval are listed, sorted by name, for the
 * user to tick or untick, and unflagged entries pass without asking. ShowDialog returns the
 * accepted patterns and all their copy containers through an out tuple, or false with nulls when
 * the user cancels.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.PatternSmith.Composition;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    internal class RemovePatternsConfirmationDialog
    {
        private readonly IReadOnlyList<RemovePatternItem> _patterns;
        private RelayCommand _checkAllCommand;
        private RelayCommand _uncheckAllCommand;

        public RemovePatternsConfirmationDialog(IReadOnlyList<RemovePatternItem> patterns)
        {
            _patterns = patterns;
            // Items holds the same item objects as _patterns, so ticks made through the commands
            // are seen later when ShowDialog filters _patterns.
            Items = _patterns.Where(p => p.PromptForRemoval).OrderBy(p => p.Name).ToList();
        }

        public IReadOnlyList<RemovePatternItem> Items { get; }

        public RelayCommand CheckAllCommand
        {
            get { return _checkAllCommand ?? (_checkAllCommand = new RelayCommand(CheckAll)); }
        }

        private void CheckAll()
        {
            foreach (var item in Items)
                item.Remove = true;
        }

        public RelayCommand UncheckAllCommand
        {
            get { return _uncheckAllCommand ?? (_uncheckAllCommand = new RelayCommand(UncheckAll)); }
        }

        private void UncheckAll()
        {
            foreach (var item in Items)
                item.Remove = false;
        }

        public static bool ShowDialog(IReadOnlyList<RemovePatternItem> patterns,
            out (List<Pattern> safePatterns, List<CopyContainer> safeContainers) result)
        {
            if (!AppSettings.Default.ShowRemovePatternsDialog)
            {
                // With the dialog turned off, every pattern and every copy container is returned.
                result = (patterns.Select(p => p.Pattern).ToList(), patterns.SelectMany(p => p.GetCopyContainers()).ToList());
                return true;
            }

            var dialog = new RemovePatternsConfirmationDialog(patterns);

            var window = new RemovePatternsConfirmationWindow
            {
                DataContext = dialog,
                Owner = ApplicationContainer.MainWindow
            };
            // If nothing needs a prompt, no window opens and the dialog counts as confirmed.
            var showContinue = dialog.Items.Any() ? window.ShowDialog() ?? false : true;
            if (showContinue)
            {
                // A pattern is kept when it never needed a prompt or when its Remove box is
                // ticked.
                var safePatterns = dialog._patterns.Where(p => !p.PromptForRemoval || p.Remove).ToList();
                result = (safePatterns.Select(p => p.Pattern).ToList(), safePatterns.SelectMany(p => p.GetCopyContainers()).ToList());
                return true;
            }
            else
            {
                // On cancel both lists are null, so callers must check the return value before
                // using them.
                result = (null, null);
                return false;
            }
        }
    }
}
