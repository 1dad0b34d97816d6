/*
 * Lets the user pick one variable name for a tool. The list draws on the template's combined basic
 * and global variables, filtered by type and by an optional caller filter, and is shown sorted by
 * name and narrowed by a search string. Picking a name writes it straight through to the tool. The
 * candidate list is rebuilt whenever the editor reports a change to its variables. Cleanup
 * detaches from that editor event.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.TemplateEditing.VariableEditing;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.PatternEditing;

namespace Plugin.Templates.UI.Tools.Variables
{
    public class VariablePicker : FocusableObject
    {
        private string _selectedVariable;
        private readonly IVariableNameTool _tool;
        private readonly IEditor _editor;
        private readonly bool _allowMeasured;
        private readonly bool _onlyAllowTools;
        /// <summary>
        /// Stored as a deferred Where query, so the type filters run again each time the list is
        /// enumerated.
        /// </summary>
        private IEnumerable<global::Templates.Engine.Variables.Variable> _variables;
        private string _search;
        private readonly Func<global::Templates.Engine.Variables.Variable, bool> _variableFilterFunction;

        public VariablePicker(IEditor editor, IVariableNameTool tool, bool allowMeasuredLengths, bool onlyAllowTools = false,
                              Func<global::Templates.Engine.Variables.Variable, bool> variableFilterFunction = null)
        {
            _tool = tool;
            _allowMeasured = allowMeasuredLengths;
            _onlyAllowTools = onlyAllowTools;
            _selectedVariable = tool.VariableName;
            _editor = editor;
            _variableFilterFunction = variableFilterFunction;
            _editor.VariableCollectionChanged += Editor_VariableCollectionChanged;
            SetVariables(onlyAllowTools);
        }

        public IEnumerable<string> SearchedVariables
        {
            get
            {
                // Used when measured lengths are not allowed: it drops measured variables and
                // those without a value, and matches the search against the lower-cased name.
                var validVariableSelector = new Func<global::Templates.Engine.Variables.Variable, bool>(
                    v => v.Type != global::Templates.Engine.Variables.ValueType.Measured && v.HasValue &&
                        (string.IsNullOrWhiteSpace(_search) || v.Name.ToLower().Contains(_search)));

                if (string.IsNullOrWhiteSpace(_search))
                {
                    return GetAllValidVariables(validVariableSelector);
                }

                // When measured lengths are allowed, only the name match applies, so variables
                // without a value are listed too.
                var searchResults =
                    (_allowMeasured ? _variables.Where(v => v.Name.ToLower().Contains(_search)) : _variables.Where(validVariableSelector))
                    .Select(v => v.Name)
                    .OrderBy(v => v)
                    .ToList();

                // A search with no match falls back to the full valid list rather than an empty
                // one. For example, "zz" with no matching name shows every name.
                return searchResults.Any() ? searchResults : GetAllValidVariables(validVariableSelector);
            }
        }

        public RelayCommand RemoveVariableCommand => _removeVariableCommand ?? (_removeVariableCommand = new RelayCommand(RemoveVariableSelection, CanRemoveVariable));

        public RelayCommand<string> SearchCommand => _searchCommand ?? (_searchCommand = new RelayCommand<string>(Search));

        public string SelectedVariable
        {
            get => _selectedVariable;
            set
            {
                // Skipping equal values avoids rewriting the tool's variable name needlessly.
                if (value == _selectedVariable)
                {
                    return;
                }
                Set(() => SelectedVariable, ref _selectedVariable, value);
                // The tool always receives the new name, including the empty string from
                // RemoveVariableSelection.
                _tool.VariableName = value;
            }
        }

        private IEnumerable<string> GetAllValidVariables(Func<global::Templates.Engine.Variables.Variable, bool> measuredVariableComparison)
        {
            return (_allowMeasured ? _variables : _variables.Where(measuredVariableComparison))
              .Select(v => v.Name)
              .OrderBy(v => v);
        }

        private void Search(string query)
        {
            // Lower-cased here so the comparisons with v.Name.ToLower() are case-insensitive; null
            // becomes "".
            _search = string.IsNullOrEmpty(query) ? "" : query.ToLower();
            RaisePropertyChanged(() => SearchedVariables);
        }

        private void RemoveVariableSelection()
        {
            // Clears to the empty string, which also makes CanRemoveVariable false afterwards.
            SelectedVariable = "";
        }

        private bool CanRemoveVariable()
        {
            // In tool-only mode the selection can never be cleared through this command.
            return !string.IsNullOrEmpty(SelectedVariable) && !_onlyAllowTools;
        }

        private void SetVariables(bool onlyAllowTools)
        {
            // Text variables are never listed. Tool-only mode keeps only Tool variables; otherwise
            // every type but Tool is kept.
            var filter = new Func<global::Templates.Engine.Variables.Variable, bool>(v =>
                v.Type != global::Templates.Engine.Variables.ValueType.Text &&
                (onlyAllowTools ? v.Type == global::Templates.Engine.Variables.ValueType.Tool : v.Type != global::Templates.Engine.Variables.ValueType.Tool));
            _variables = global::Templates.Engine.Variables.VariableCollection.GetCombinedVariables(_editor.TemplateDefinition.Template.BasicData, _editor.TemplateDefinition.Template.GlobalVariables).Where(filter);
            if (_variableFilterFunction != null)
            {
                // The caller's filter is applied on top of the type filter.
                _variables = _variables.Where(_variableFilterFunction);
            }
        }

        private void Editor_VariableCollectionChanged(object sender, VariableCollectionChangeType type)
        {
            // The query is rebuilt before raising, so the bound list is read from the new
            // collection.
            SetVariables(_onlyAllowTools);
            RaisePropertyChanged(()=> SearchedVariables);
        }

        public override void Cleanup()
        {
            // Without this, the editor's event keeps a reference to this picker and keeps
            // rebuilding its list.
            _editor.VariableCollectionChanged -= Editor_VariableCollectionChanged;
        }

        private RelayCommand _removeVariableCommand;
        private RelayCommand<string> _searchCommand;
    }
}
