/*
 * Base editor tool that shows and edits one template control's variable name and numeric value.
 * The constructor copies the control's name and value into local fields. The VariableName and
 * Value setters update those fields, then ControlPropertyChanged builds a replacement from them
 * with GetNewControl, swaps it into the editor and keeps it as Control. Every edit is ignored
 * while the selected pattern has variables applied. Subclasses supply the control name and the
 * variable picker, and may override value handling, how the new control is built and the
 * ControlUpdated hook.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq.Expressions;
using Quaneren.Core;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using static Plugin.Templates.UI.Presentation.Visuals.ControlVisualBuilder;
using Quaneren.Core.Mathematics;
using Plugin.Templates.UI.Tools.Variables;

namespace Plugin.Templates.UI.Tools.Properties;

public abstract class ControlProperties : EditorTool, IVariableNameTool
{
    private object? _view;
    private object? _propertiesView;
    private string? _variableName;
    protected double? _value;

    public abstract VariablePicker VariablePicker { get; }

    protected abstract string GetControlName();

    protected ControlProperties(IEditor editor, global::Templates.Engine.Controls.Control? control, global::Templates.Engine.Controls.ControlPositionerType controlType)
        : base(editor)
    {
        ControlType = controlType;
        // With no control, Control stays null and Name stays unset, and ControlPropertyChanged
        // returns early, so edits never replace anything.
        if (control == null) return;

        Control = control;
        _variableName = Control.VariableName;
        _value = Control.Value;
        var controlPropertyLabel = GetControlPropertyLabel(Control);
        Name = $"{controlPropertyLabel} {Resources.Properties}";
        SetStatusText($"{controlPropertyLabel} | {GetControlLabel(editor.Settings, control, null)}");
    }

    public global::Templates.Engine.Controls.ControlPositionerType ControlType { get; }

    /// <summary>
    /// Each view is created on first access, bound to this tool, then reused.
    /// </summary>
    public override object View => _view ??= new ControlPropertiesView { DataContext = this };

    public virtual object PropertiesView => _propertiesView ??= new BasicPropertiesView { DataContext = this };

    public global::Templates.Engine.Controls.Control? Control { get; private set; }

    public override string Name { get; }

    public string PatternName => SelectedPattern.Pattern.Name;

    public virtual string? VariableName
    {
        get => _variableName;
        set
        {
            // An unchanged name is skipped so no replacement control is built.
            if (SelectedPattern.VariablesApplied || value == VariableName) return;

            Set(() => VariableName, ref _variableName, value);
            ControlPropertyChanged();
        }
    }

    public virtual bool IsLengthValue => true;

    public virtual double NativeValue
    {
        // An unset value reads as 0 here but as an empty string through Value; this setter raises
        // Value's change without replacing the control.
        get => _value ?? 0;
        set
        {
            _value = value;
            RaisePropertyChanged(() => Value);
        }
    }

    public virtual string Value
    {
        get => _value.HasValue ? _value.Value.ToString(CultureInfo.InvariantCulture) : "";
        set => SetValue(value);
    }

    protected virtual void SetValue(string? value)
    {
        ValidateAndSet(() => Value, ref _value, value, ValidateControlValue);
    }

    /// <summary>
    /// Empty or null text clears the field and raises the change but does not replace the control.
    /// Text that fails to parse or to validate is dropped silently.
    /// </summary>
    protected void ValidateAndSet(Expression<Func<string>> propertyExpression, ref double? field, string? value, Func<double, bool> validateFunc)
    {
        if (SelectedPattern.VariablesApplied) return;

        if (string.IsNullOrEmpty(value))
        {
            field = null;
            RaisePropertyChanged(propertyExpression);
            return;
        }

        if (!DoubleExtensions.TryParse(value!, NumberFormatInfo.InvariantInfo, out var result)) return;

        if (!validateFunc(result)) return;

        field = result;
        RaisePropertyChanged(propertyExpression);
        ControlPropertyChanged();
    }

    public virtual bool ValidateControlValue(double value)
    {
        // Rejects values within 1e-5 of the current one, e.g. current 10 and input "10.000001" is
        // ignored; when unset, any value passes.
        return (_value is null || Math.Abs(value - _value.Value) >= 1e-5);
    }

    protected void ControlPropertyChanged()
    {
        if (Control is null || SelectedPattern.VariablesApplied) return;

        var oldControl = Control;
        var newControl = GetNewControl();

        // The old instance is passed before Control is reassigned to the new one.
        Editor.ReplaceControl(oldControl, newControl, ControlChangeType.All, default);
        Control = newControl;

        ControlUpdated();
    }

    protected virtual global::Templates.Engine.Controls.Control GetNewControl()
    {
        return Control.With(_variableName, _value);
    }

    protected virtual void ControlUpdated()
    {
    }

    private string GetControlPropertyLabel(global::Templates.Engine.Controls.Control? control)
    {
        return $"{ControlOffsetProvider.GetOffsetType(control!)} {GetControlName()}";
    }

    protected override void RequestFocus(object? state)
    {
        VariablePicker?.Focus(state);
    }

    public override void Cleanup()
    {
        VariablePicker.Cleanup();
        base.Cleanup();
    }
}
