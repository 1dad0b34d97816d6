/*
 * Collects a resolution for each imported variable whose name clashes with an existing one:
 * replace the existing variable, skip the import, or keep both under a new name. Show runs the
 * modal window with a fresh context and hands back the collected resolutions only when the dialog
 * result is true. Every command goes through SetOperation. It either records one choice and moves
 * to the next pair, or, with DoForAll set, records the same operation for the current pair and
 * every later one. New names come from GetValidName, which caches one suggestion per current pair
 * and writes it into the shared name list so that later suggestions avoid it.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Properties;
using Templates.Engine.Variables;
using Plugin.Templates.UI.Composition;

namespace Plugin.Templates.UI.Tools.Variables.Importing
{
    public class ImportVariablesDialog: ConflictResolutionContext<Variable, Variable>
    {
        /// <summary>
        /// Held by reference, not copied, so the renames GetValidName makes are visible in the list
        /// the caller passed in.
        /// </summary>
        private readonly List<string> _allVarNames;
        private RelayCommand _skipCommand;
        /// <summary>
        /// Suggestion for the current pair, kept so the displayed text and MakeNew use the same
        /// name; cleared on every index change.
        /// </summary>
        private string _currentValidName;
        private readonly VariableConflictResolutions _variableActions = new VariableConflictResolutions();


        private ImportVariablesDialog(List<KeyValuePair<Variable, Variable>> variableConflicts, List<string> allVarNames)
            : base(variableConflicts)
        {
            _allVarNames = allVarNames;
        }

        internal static bool Show(
            List<KeyValuePair<Variable, Variable>> variableConflicts,
            List<string> allVarNames,
            out VariableConflictResolutions actions
        )
        {
            var context = new ImportVariablesDialog(variableConflicts, allVarNames);
            var dialog = new ImportVariableWindow()
            {
                Owner = ApplicationContainer.TemplatesWindow,
                DataContext = context
            };

            var dialogResult = dialog.ShowDialog();
            // A cancelled or closed dialog yields an empty set, so callers never see partial
            // choices.
            actions = dialogResult == true ? context._variableActions : new VariableConflictResolutions();

            return dialogResult == true;
        }

        public RelayCommand SkipCommand => _skipCommand ?? (_skipCommand = new RelayCommand(Skip));

        protected override void MakeNew()
        {
            // Because of the cache, this is the same name KeepBothVariablesText already showed for
            // this pair.
            SetOperation(ConflictResolutionOperation.MakeNew, GetValidName(CurrentNewObject.Name));
        }

        protected override void Replace()
        {
            SetOperation(ConflictResolutionOperation.Replace);
        }

        private void Skip()
        {
            SetOperation(ConflictResolutionOperation.Skip);
        }

        private void SetOperation(ConflictResolutionOperation operation, string newName = null)
        {
            // Replace and Skip pass no new name, so the variable's own name is recorded unchanged.
            var oldName = CurrentNewObject.Name;
            if (DoForAll)
            {
                // Records the current and every later pair and returns without advancing; DoForAll
                // alone already makes NoRemainingConflicts true.
                SetAllSubsequentActions(operation, newName ?? oldName);
                return;
            }

            _variableActions.Add(CurrentNewObject, new VariableConflictResolution(operation, newName ?? oldName));
            // On the last pair both base setters reject the change, so that pair stays current
            // while NoRemainingConflicts becomes true.
            RemainingCount--;
            CurrentIndex++;
        }

        private void SetAllSubsequentActions(ConflictResolutionOperation action, string newName)
        {
            for (var i = CurrentIndex; i < Conflicts.Count; ++i)
            {
                if (action ==  ConflictResolutionOperation.MakeNew)
                {
                    // On the first pass this may return the name already cached for display.
                    // Clearing the cache afterwards makes each later pair get its own fresh
                    // suffix.
                    newName = GetValidName(Conflicts[i].Key.Name);
                    _currentValidName = null;
                }

                _variableActions.Add(Conflicts[i].Key, new VariableConflictResolution(action, newName));
            }
        }

        /// <summary>
        /// Reading this computes and caches the suggestion and renames the entry in _allVarNames,
        /// so merely displaying it reserves the name.
        /// </summary>
        public string KeepBothVariablesText => string.Format(Resources.KeepBothVariablesDescription, GetValidName(CurrentNewObject.Name));

        private string GetValidName(string startingName)
        {
            if (_currentValidName != null)
            {
                return _currentValidName;
            }

            // Suffixes start at 1: with "Width1" taken, "Width" becomes "Width2".
            var suffix = 1;
            string validName;
            do
            {
                validName = startingName + suffix;
                suffix++;
            }
            // prevent infinite loop -- should never happen
            while (_allVarNames.Contains(validName) && suffix < 1000);

            // The starting name must be present in the list; its entry is overwritten with the new
            // name so later searches treat that name as taken.
            _allVarNames[_allVarNames.IndexOf(startingName)] = validName;
            _currentValidName = validName;

            return validName;
        }

        protected override void OnCurrentIndexChanged()
        {
            // Cleared before raising so the getter computes a new suggestion for the new pair
            // rather than reusing the previous one.
            _currentValidName = null;
            RaisePropertyChanged(() => KeepBothVariablesText);
        }
    }
}
