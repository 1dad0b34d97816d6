/*
 * Backs one panel of template variables, either basic ("Variables") or parameters, by wrapping
 * each variable in a VariableItem. It offers sorting, search, the single in-place editing state,
 * and removal. Add, edit, remove, clear and reorder are reported through events to subscribers.
 * The tool listens to the editor to refresh measured values after variables are applied and to
 * refresh the apply icon when the selection changes. WithVariables detaches those handlers and
 * returns a new tool for another collection, so the old instance stops reacting afterwards.
 */
using Plugin.Templates.UI.TemplateEditing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Templates.Engine;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using Quaneren.Core.Plotting;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Properties;
using Plugin.Templates.UI.Composition;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Plugin.Templates.UI.Tools.Variables
{
    public class VariableTool : ObservableObject, IServiceProvider
    {
        private readonly IApplyVariables _variableHost;
        /// <summary>
        /// Current sort key; the sort commands replace it.
        /// </summary>
        private Func<VariableItem, object> _sortingFunc = v => v.Name;
        /// <summary>
        /// Shared by every sort command and flipped before each sort. The first click therefore
        /// sorts descending, and switching keys also reverses the direction.
        /// </summary>
        private bool _sortingDescending;
        private VariableItem _editingVariable;
        private ReorderableObservableCollection<VariableItem> _variables;
        private bool _isEditingLocalVariable;
        private RelayCommand _addCommand;
        private RelayCommand _sortAlphabeticallyCommand;
        private RelayCommand _sortByValueCommand;
        private RelayCommand _sortByTypeCommand;
        private string _search;
        private RelayCommand _removeAllCommand;

        public VariableTool(
            IApplyVariables variableHost,
            IEditor editor,
            Dictionary<FormulaElementType, Brush> brushes,
            VariableCollection vars,
            ToolMap toolMap,
            string name,
            bool isBasic,
            ICommand applyVariablesCommand)
        {
            Editor = editor;
            Editor.VariablesApplied += Editor_VariablesApplied;
            Editor.SelectedChanged += Editor_SelectedChanged;
            _variableHost = variableHost;

            Name = name;
            Brushes = brushes;
            IsBasic = isBasic;
            ToolMap = toolMap;
            ApplyVariablesCommand = applyVariablesCommand;

            // Assigned through the setter so OrderChanged gets hooked up.
            Variables = new ReorderableObservableCollection<VariableItem>(vars.Select(v => new VariableItem(this, v)));
        }

        private void Variables_OrderChanged(object sender, EventArgs e)
        {
            VariableOrderChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Editor_SelectedChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ApplyVariablesIcon);
        }

        private void Editor_VariablesApplied(object sender, EngineDirection direction)
        {
            var combinedVars = VariableCollection.GetCombinedVariables(Editor.TemplateDefinition.Template.BasicData,
                                                   Editor.TemplateDefinition.Template.GlobalVariables);
            foreach (var var in Variables)
            {
                if (var.Variable.InvolvesMeasuredLength)
                {
                    if (direction == EngineDirection.Forward)
                    {
                        // Forward application recomputes each measured-length variable from the
                        // editor's measured lengths, using the combined basic and global
                        // variables. Any other direction clears the value with null.
                        var.TrySetMeasuredValue(Editor.MeasuredLengths.GetVariableValue(Guid.Empty, var.Name, combinedVars));
                    }
                    else
                    {
                        var.TrySetMeasuredValue(null);
                    }
                }
            }
        }

        public bool IsBasic { get; }

        public Dictionary<FormulaElementType, Brush> Brushes { get; }

        internal ToolMap ToolMap { get; }

        public bool CanShowSearchedVariables => !string.IsNullOrWhiteSpace(_search);
        public IEnumerable<VariableItem> SearchedVariables
        {
            get
            {
                if (!CanShowSearchedVariables)
                {
                    // With no search, every variable is returned, ordered by the current key and
                    // direction.
                    return _sortingDescending ? Variables.OrderByDescending(_sortingFunc) : Variables.OrderBy(_sortingFunc);
                }
                // Matches either the name or the expression text, both lower-cased against the
                // lower-cased query.
                var results = Variables.Where(v => v.Name.ToLower().Contains(_search) || v.Expression.ToLower().Contains(_search));
                results = _sortingDescending ? results.OrderByDescending(_sortingFunc) : results.OrderBy(_sortingFunc);

                return results;
            }
        }
        public string Name { get; }
        public ReorderableObservableCollection<VariableItem> Variables
        {
            get => _variables;
            private set
            {
                // The old collection is unhooked first so it can no longer raise
                // VariableOrderChanged after being replaced.
                if (_variables != null)
                {
                    _variables.OrderChanged -= Variables_OrderChanged;
                }

                Set(() => Variables, ref _variables, value);

                _variables.OrderChanged += Variables_OrderChanged;
            }
        }

        internal IEditor Editor { get; }

        public object Icon => BindImageExtension.Get(IsBasic ? "Variables" : "Parameters", 16, 16, this);

        /// <summary>
        /// Reflects the host's state; Editor_SelectedChanged raises it so the icon follows the
        /// selection.
        /// </summary>
        public object ApplyVariablesIcon => BindImageExtension.Get(_variableHost.AllPatternsVariablesApplied ? "ApplyVariablesOn" : "ApplyVariablesOff", 16, 16, this);

        public ICommand ApplyVariablesCommand { get; }

        internal void EditVariable(global::Templates.Engine.Variables.Variable var)
        {
            OnVariableEditRequested(var);
        }

        internal void RequestAcceptLocalEdit(global::Templates.Engine.Variables.Variable var)
        {
            LocalEditAcceptRequested?.Invoke(this, var);
        }

        public event EventHandler<global::Templates.Engine.Variables.Variable> LocalEditAcceptRequested;

        public bool IsEditingLocalVariable
        {
            get => _isEditingLocalVariable;
            private set
            {
                Set(() => IsEditingLocalVariable, ref _isEditingLocalVariable, value);
            }
        }

        internal void LocallyEditVariable(VariableItem var)
        {
            // Only one item is edited at a time, so starting on another item ends the previous
            // item's edit.
            if (OtherVariableBeingEdited(var))
            {
                _editingVariable.IsEditing = false;
            }

            _editingVariable = var;
            _editingVariable.IsEditing = true;
            IsEditingLocalVariable = true;
        }

        internal void StopLocalEdit()
        {
            // Requires a local edit in progress, since _editingVariable is used without a null
            // check.
            _editingVariable.IsEditing = false;
            _editingVariable = null;
            IsEditingLocalVariable = false;
        }

        internal bool OtherVariableBeingEdited(VariableItem item)
        {
            return _editingVariable != null && _editingVariable != item;
        }

        public RelayCommand AddCommand => _addCommand ?? (_addCommand = new RelayCommand(Add));

        private void Add()
        {
            // The new blank Length variable in the editor's length units is only handed to
            // subscribers; it is not added to Variables here.
            OnVariableEditRequested(new global::Templates.Engine.Variables.Variable("", "", false, ValueType.Length, Editor.Settings.LengthUnits));
        }

        public RelayCommand SortAlphabeticallyCommand => _sortAlphabeticallyCommand ?? (_sortAlphabeticallyCommand = new RelayCommand(SortAlphabetically));
        private void SortAlphabetically()
        {
            _sortingFunc = v => v.Name;
            UpdateSorting();
        }

        public RelayCommand SortByValueCommand => _sortByValueCommand ?? (_sortByValueCommand = new RelayCommand(SortByValue));
        private void SortByValue()
        {
            // Variables whose value cannot be evaluated use -1 as their key.
            _sortingFunc = v => v.Variable.CanEvaluateValue ? v.Variable.NativeValue : -1;
            UpdateSorting();
        }

        public RelayCommand SortByTypeCommand => _sortByTypeCommand ?? (_sortByTypeCommand = new RelayCommand(SortByType));
        private void SortByType()
        {
            _sortingFunc = v => v.Variable.Type;
            UpdateSorting();
        }

        private void UpdateSorting()
        {
            _sortingDescending = !_sortingDescending;

            // While a search is active, only the displayed result is re-sorted and the collection
            // keeps its order.
            if (CanShowSearchedVariables)
            {
                RaisePropertyChanged(() => SearchedVariables);
            }
            else
            {
                // Without a search, the sorted order replaces the collection itself, which the
                // setter rewires. Subscribers are then told the order changed.
                var vars = SearchedVariables;
                Variables = new ReorderableObservableCollection<VariableItem>(vars);
                VariableOrderChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler VariableOrderChanged;

        public string Search
        {
            get => _search;
            set
            {
                // Stored lower-cased; null becomes "", which CanShowSearchedVariables treats as no
                // search.
                _search = string.IsNullOrEmpty(value) ? "" : value.ToLower();

                RaisePropertyChanged(() => CanShowSearchedVariables);
                RaisePropertyChanged(() => SearchedVariables);
            }
        }

        public string RemoveAllVariablesToolTip => string.Format(ToolTips.RemoveAll, GetLcVariablesString());

        public RelayCommand RemoveAllCommand => _removeAllCommand ?? (_removeAllCommand = new RelayCommand(RemoveAll, CanRemoveAll));


        private bool CanRemoveAll()
        {
            return Variables.Any();
        }

        private void RemoveAll()
        {
            // Only a "No" answer cancels; any other result goes on to clear.
            if (UniformMessageBox.ShowConfirmation(ApplicationContainer.TemplatesWindow,
                    string.Format(UI.Properties.Resources.RemoveAllVariablesConfirmation, GetLcVariablesString())) == System.Windows.MessageBoxResult.No)
            {
                return;
            }

            // Names are captured before clearing because the event reports them once the list is
            // already empty.
            var removedVariableNames = Variables.Select(v => v.Variable.Name).ToArray();
            Variables.Clear();

            VariableCollectionResetRequested?.Invoke(this, removedVariableNames);
        }

        public event EventHandler<string[]> VariableCollectionResetRequested;

        public bool Remove(VariableItem variable)
        {
            // An item not in the list returns false and raises no event.
            if (!Variables.Remove(variable))
            {
                return false;
            }

            VariableRemoveRequested?.Invoke(this, new VariableEventArgs(variable.Variable));
            return true;
        }

        public event EventHandler<VariableEventArgs> VariableRemoveRequested;

        public VariableTool WithVariables(global::Templates.Engine.Variables.VariableCollection vars)
        {
            // Detaches this instance from the editor and its collection. The new tool subscribes
            // in its own constructor and starts with no subscribers to its own events.
            this.Editor.VariablesApplied -= this.Editor_VariablesApplied;
            this.Editor.SelectedChanged -= this.Editor_SelectedChanged;
            this.Variables.OrderChanged -= this.Variables_OrderChanged;

            return new VariableTool(this._variableHost, this.Editor, this.Brushes, vars, this.ToolMap, this.Name, this.IsBasic, this.ApplyVariablesCommand);
        }
        public event EventHandler<global::Templates.Engine.Variables.Variable> VariableEditRequested;

        private void OnVariableEditRequested(global::Templates.Engine.Variables.Variable var)
        {
            VariableEditRequested?.Invoke(this, var);
        }

        public object GetService(Type serviceType)
        {
            // Returns null for every service type; the tool is passed as the provider to
            // BindImageExtension.Get.
            return null;
        }

        private string GetLcVariablesString()
        {
            // Supplies the lower-case word used in the remove-all tooltip and confirmation.
            if (IsBasic)
            {
                return UI.Properties.Resources.VariablesLc;
            }

            return UI.Properties.Resources.ParametersLc;
        }
    }
}
