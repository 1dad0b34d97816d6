/*
 * Wraps one engine Variable as a bindable list row for a variable tool, exposing its expression,
 * value, units and usage counts, plus the commands that edit it, edit it in place, or remove it.
 * Display values are cached in fields and refreshed by raising property-changed notifications.
 * In-place edits go through a lazily created VariableEditor. EditLocal loads the variable into it,
 * and Accepted or a units change runs its apply command. Its AcceptRequested event then sends the
 * rebuilt variable to the tool and ends the edit. The constructor subscribes to editor events, and
 * Cleanup must unsubscribe them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Composition;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Settings;
using Plugin.Templates.UI.TemplateEditing.VariableEditing;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using ValueType = Templates.Engine.Variables.ValueType;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using ToolTips = Quaneren.Presentation.Core.Properties.ToolTips;

namespace Plugin.Templates.UI.Tools.Variables
{
	public class VariableItem : ObservableObject, ISettingsHost
	{
		private readonly VariableTool _tool;

		public VariableItem(VariableTool tool, Variable var)
		{
			Variable = var;
			// Units are copied so they can change during an in-place edit without touching the
			// variable; SetExpression passes them on when the edit is accepted.
			_units = Variable.Units;
			_tool = tool;
			
			// These subscriptions keep the usage tooltip and the editor's variable lists current;
			// while attached, the editor's events hold a reference to this item until Cleanup
			// runs.
			_tool.Editor.VariableCollectionChanged += Editor_VariableCollectionChanged;
			_tool.Editor.ControlCollectionChanged += Editor_ControlCollectionChanged;
			// Reading VariableEditor here creates the editor, so the subscription and later calls
			// all use the same instance.
			VariableEditor.AcceptRequested += VariableEditor_AcceptRequested;
		}

		public string ToolName
		{
			get { return _tool.Name; }
		}

		public TemplatesSettings SettingsSource
		{
			get { return _tool.Editor.Settings; }
		}

		private Tool _trueTool;
		private Tool _falseTool;

		private string _expression;
		private double? _value;
		private bool _isEditing;
		private bool _showValueOverride;
		private LengthUnits _units;

		private VariableEditor _variableEditor;
		public VariableEditor VariableEditor
		{
			// Created once per item from the tool's current template definition and settings.
			get { return _variableEditor ?? (_variableEditor = new VariableEditor(_tool.Editor.TemplateDefinition, _tool.Editor.Settings) {CheckVariableChanged = false}); }
		}

		public bool IsEditing
		{
			get { return _isEditing;  }
			set
			{
				// IsEditingLength, ReferenceText and CanShowValue all read _isEditing, so they are
				// re-raised with it.
				Set(() => IsEditing, ref _isEditing, value);
				RaisePropertyChanged(() => IsEditingLength);
				RaisePropertyChanged(() => ReferenceText);
				RaiseCanShowValueChanged();
			}
		}

		public bool IsEditingLength
		{
			get { return _isEditing && Variable.Type == ValueType.Length;}
		}

		public Dictionary<FormulaElementType, Brush> Brushes
		{
			get { return _tool.Brushes; }
		}

		public bool CanShowValue
		{
			get
			{
				// Hidden while editing; otherwise shown when TrySetMeasuredValue has pushed a
				// value, or when the variable can evaluate and is not a tool variable.
				return !_isEditing
					&& (_showValueOverride || (Variable.CanEvaluateValue && !IsToolType));
			}
		}

		public Tool TrueTool
		{
			get
			{
				if (!Variable.HasToolSet)
					return null;
				// The first tool whose Id matches is cached; First throws if no tool in ToolMap
				// has that id.
				return _trueTool ?? (_trueTool = _tool.ToolMap.Values.First(t => t.Id == Variable.ToolSet.TrueTool));
			}
		}

		public Tool FalseTool
		{
			get
			{
				if (!Variable.HasToolSet)
					return null;
				return _falseTool ?? (_falseTool = _tool.ToolMap.Values.First(t => t.Id == Variable.ToolSet.FalseTool));
			}
		}

		public bool IsToolType
		{
			get
			{
				return Variable.Type == ValueType.Tool;
			}
		}

		public bool IsTextType
		{
			get
			{
				return Variable.Type == ValueType.Text;
			}
		}

		public string Name
		{
			get { return Variable.Name; }
		}

		public string Expression
		{
			get
			{
				// The cached text is cleared by SetExpression so the next read rebuilds it;
				// measured variables show a fixed resource text instead of their expression, and
				// any unlisted type throws.
				if (_expression != null)
					return _expression;
				switch (Variable.Type)
				{
					case ValueType.Measured:
						return _expression = Resources.MeasuredExpression;
					case ValueType.Length:
					case ValueType.Angle:
					case ValueType.Text:
					case ValueType.Tool:
						return _expression = Variable.Expression;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private void SetExpression(Variable newVariable)
		{
			// Builds a variable from the current one with the accepted expression, its
			// measured-length flag and the locally chosen _units, then hands it to the tool.
			_tool.RequestAcceptLocalEdit(Variable.With(null, newVariable.Expression, null, null, null, newVariable.ExpressionUsesMeasuredLength, _units));
			_expression = null;
		}

		public string Value
		{
			get
			{
				// The value is cached from UnitValue on first read and returns an empty string
				// when the variable has none; TrySetMeasuredValue can replace the cache.
				if (!_value.HasValue)
					if (Variable.HasValue)
						_value = Variable.UnitValue;
					else
						return "";
				// Measured values go through the global converter from native units; others are
				// formatted in the variable's own units.
				if (Variable.Type == ValueType.Measured)
					return LengthUnitsConverter.CurrentConverter.FromNative(_value.Value).ToString(LengthUnitsConverter.GetFormat());
				return _value.Value.ToString(LengthUnitsConverter.GetFormat(new LengthConverter(Variable.Units)));
			}
		}

		public LengthUnits Units
		{
			get
			{
				// Measured variables follow the global settings' units; the others use the locally
				// held _units.
				if (Variable.Type == ValueType.Measured)
					return _tool.Editor.Settings.SettingsSource.LengthUnits;
				return _units;
			}
			set
			{
				// Only allowed during a length edit; each assignment immediately runs the editor's
				// apply command, even if Set found no change.
				if (!IsEditingLength)
					throw new InvalidOperationException("Cannot set units unless editing a length variable.");
				Set(() => Units, ref _units, value);
				TryAcceptLocalEdit();
			}
		}

		public Variable Variable { get; }

		public string UnitsToolTip
		{
			get { return Quaneren.Presentation.Core.UnitsLabels.LengthUnitsTooltipFromUnits(Units); }
		}

		public string UnitsLabel
		{
			get { return Quaneren.Presentation.Core.UnitsLabels.UnitsLabelFromUnits(Units); }
		}

		public string ReferenceText
		{
			get
			{
				// No usage text while editing.
				if (_isEditing)
					return null;
				switch (Variable.Type)
				{
					case ValueType.Length:
					case ValueType.Angle:
					case ValueType.Measured:
					case ValueType.Tool:
						var builder = new StringBuilder();
						// One is subtracted from the affected-variable count; a result of 3 gives
						// refCount 2 and the N-parameters text, while 2 gives the single-parameter
						// text.
						int refCount = EngineUtilities.GetAffectedVariables(Variable, _tool.Editor.TemplateDefinition.Template.GlobalVariables, new List<Variable>()).Count - 1;
						builder.AppendLine(refCount == 1 ? Resources.UsedBy1ParameterToolTip : string.Format(Resources.UsedByNParametersToolTip, refCount));
						// Counts every control, across all template patterns, that uses this
						// variable's name.
						var controlCount = (from p in _tool.Editor.TemplateDefinition.Template.TemplatePatterns from c in p.Controls.ControlsThatUseVariable(Variable.Name) select c).Count();
						builder.Append(controlCount == 1 ? Resources.UsedBy1ControlToolTip : string.Format(Resources.UsedByNControlsToolTip, controlCount));
						return builder.ToString();
					case ValueType.Text:
						// Because && binds tighter than ||, an entity counts if its text yields a
						// name matching this variable case-insensitively, or if its text equals
						// the name exactly.
						var count = _tool.Editor.TemplateDefinition.Template.TemplatePatterns.SelectMany(p => p.ModifiableTextEntities.Where(e => EngineUtilities.TryGetVariableNameFromTextEntity(e.Text, out string name) && name.Equals(Variable.Name, StringComparison.InvariantCultureIgnoreCase) || (e.Text == Variable.Name))).Count();
						return count == 1 ? Resources.UsedBy1ElementToolTip : string.Format(Resources.UsedByNElementsToolTip, count);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public bool HasAngleValue
		{
			get
			{
				return Variable.Type == ValueType.Angle && Variable.HasValue;
			}
		}

		public bool HasLengthValue
		{
			get {
				// A pushed measured value makes a variable involving measured length show as
				// having a length value, whatever its type.
				if (_showValueOverride && Variable.InvolvesMeasuredLength)
					return true;
				return Variable.Type == ValueType.Length && Variable.HasValue;
			}
		}

		public bool HasValue
		{
			get {
				if (_showValueOverride && Variable.InvolvesMeasuredLength)
					return true;
				// Measured and text variables report no value unless the measured override
				// applies.
				return Variable.Type != ValueType.Measured
					&& Variable.Type != ValueType.Text
					&& Variable.HasValue; }
		}

		public bool CanEdit
		{
			// Full editing excludes measured and basic variables, and is blocked while the tool
			// has another item in edit.
			get { return Variable.Type != ValueType.Measured 
					  && !Variable.IsBasic()
					  && !_tool.OtherVariableBeingEdited(this); }
		}

		private bool CanEditLocally
		{
			get
			{
				// In-place editing checks only the type, not the other conditions of CanEdit.
				return Variable.Type != ValueType.Measured;
			}
		}

		private RelayCommand _handleCancelledCommand;
		public RelayCommand HandleCancelledCommand
		{
			get { return _handleCancelledCommand ?? (_handleCancelledCommand = new RelayCommand(HandleCancelled)); }
		}

		private void HandleCancelled()
		{
			// Ends the in-place edit without applying it, so Variable and the cached expression
			// stay as they were.
			_tool.StopLocalEdit();
		}

		private RelayCommand _acceptedCommand;
		public RelayCommand AcceptedCommand
		{
			get { return _acceptedCommand ?? (_acceptedCommand = new RelayCommand(TryAcceptLocalEdit)); }
		}

		private void TryAcceptLocalEdit()
		{
			// The variable is only updated if the editor raises AcceptRequested, the only path
			// into SetExpression.
			VariableEditor.ApplyCommand.Execute(null);			
		}

		public void TrySetMeasuredValue(double? value)
		{
			if (value.HasValue)
			{
				// Converts the measured length into the variable's units and turns on the override
				// that HasValue, HasLengthValue and CanShowValue read; null clears both.
				_value = EngineUtilities.ConvertValue(value.Value, ValueType.Length, Variable.Converter);
				_showValueOverride = true;
			}
			else
			{
				_value = null;
				_showValueOverride = false;
			}

			RaisePropertyChanged(() => Value);
			RaisePropertyChanged(() => HasLengthValue);
			RaisePropertyChanged(() => HasValue);
			RaiseCanShowValueChanged();
		}

		private void RaiseCanShowValueChanged()
		{
			RaisePropertyChanged(() => CanShowValue);
			// IsToolType is re-raised together with CanShowValue.
			RaisePropertyChanged(() => IsToolType);
		}

		private RelayCommand<MouseButtonEventArgs> _handleMouseDownCommand;
		public RelayCommand<MouseButtonEventArgs> HandleMouseDownCommand
		{
			get { return _handleMouseDownCommand ?? (_handleMouseDownCommand = new RelayCommand<MouseButtonEventArgs>(HandleMouseDown)); }
		}

		private void HandleMouseDown(MouseButtonEventArgs e)
		{
			// Only a double-click starts an in-place edit.
			if (e.ClickCount == 2)
				EditLocal();
		}

		public string EditVariableToolTip
		{
			get { return string.Format(ToolTips.EditThis, GetLcVariableString()); }
		}

		private RelayCommand _editCommand;

		public RelayCommand EditCommand
		{
			get { return _editCommand ?? (_editCommand = new RelayCommand(Edit)); }
		}

		private void Edit()
		{
			// Does nothing when CanEdit is false.
			if (CanEdit)
				_tool.EditVariable(Variable);
		}

		private void EditLocal()
		{
			if (!CanEditLocally)
				return;
			// The editor is loaded with this variable before the tool switches this item into edit
			// mode.
			VariableEditor.UpdateVariable(Variable, VariableTypeRequested.None);
			_tool.LocallyEditVariable(this);
		}

		public string RemoveVariableToolTip
		{
			get { return string.Format(ToolTips.RemoveThis, GetLcVariableString()); }
		}

		private RelayCommand _removeCommand;

		public RelayCommand RemoveCommand
		{
			get { return _removeCommand ?? (_removeCommand = new RelayCommand(Remove)); }
		}

		private void Remove()
		{

			// Only an explicit No cancels the removal.
			if (UniformMessageBox.ShowConfirmation(ApplicationContainer.TemplatesWindow,
				string.Format(Resources.RemoveVariableConfirmationText, Name, GetLcVariableString()),
				MessageBoxButton.YesNo) == MessageBoxResult.No)
				return;
			_tool.Remove(this);
			// Detaches the event handlers once the tool has dropped this item.
			Cleanup();
		}

		private string GetLcVariableString()
		{
			// Wording follows whether the tool lists basic variables.
			return _tool.IsBasic ? Resources.VariableLc : Resources.ParameterLc;
		}

		void Editor_VariableCollectionChanged(object sender, VariableCollectionChangeType e)
		{
			// Text variables skip this because their count comes from text entities, not from
			// variables or controls.
			if (Variable.Type != ValueType.Text)
				RaisePropertyChanged(() => ReferenceText);

			bool update;
			switch (e)
			{
				case VariableCollectionChangeType.Basic:
					// The editor's collections are refreshed only when the change affects the
					// other group of variables, which the Both case always does.
					update = !_tool.IsBasic;
					break;
				case VariableCollectionChangeType.Complex:
					update = _tool.IsBasic;
					break;
				case VariableCollectionChangeType.Both:
					update = true;
					break;
				default:
					// An unknown change type throws.
					throw new ArgumentOutOfRangeException("e", e, null);
			}
			if (update)
				_variableEditor?.UpdateVariableCollections(_tool.Editor.TemplateDefinition.Template.GlobalVariables, _tool.Editor.TemplateDefinition.Template.BasicData);
		}

		void Editor_ControlCollectionChanged(object sender, EventArgs e)
		{
			if (Variable.Type != ValueType.Text)
				RaisePropertyChanged(() => ReferenceText);
		}

		private void VariableEditor_AcceptRequested(object sender, Variable e)
		{
			// The accepted variable is submitted before edit mode ends.
			SetExpression(e);
			_tool.StopLocalEdit();
		}
		
		public override void Cleanup()
		{
			// Mirrors the constructor's subscriptions; it should run once, when the item is
			// discarded.
			_tool.Editor.VariableCollectionChanged -= Editor_VariableCollectionChanged;
			_tool.Editor.ControlCollectionChanged -= Editor_ControlCollectionChanged;
			VariableEditor.AcceptRequested -= VariableEditor_AcceptRequested;
		}
	}
}
