using Quaneren.Core;
using Quaneren.Presentation.Core;
using Plugin.Templates.UI.Settings;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.Generation
{
    /// <summary>
    /// One basic data variable of a generation set: the value is edited as text in the variable's
    /// own units and handed back as a copy of the variable with that value.
    /// </summary>
    public class EditableVariableItem : ObservableObject
    {
        private readonly Variable _variable;
        private string _expression;

        public EditableVariableItem(Variable variable, TemplatesSettings settings)
        {
            _variable = variable;
            _expression = variable.Expression;
        }

        public EditableVariableItem(EditableVariableItem item)
        {
            _variable = item._variable;
            _expression = item._expression;
        }

        public string Name => _variable.Name;

        public string UnitsLabel => _variable.Type == ValueType.Length ? UnitsLabels.UnitsLabelFromUnits(_variable.Units) : string.Empty;

        public string Expression
        {
            get => _expression;
            set => Set(() => Expression, ref _expression, value);
        }

        /// <summary>
        /// Basic data holds values only, so the edited expression never uses a measured length.
        /// </summary>
        public Variable GetEditedVariable()
        {
            return _expression == _variable.Expression ? _variable : _variable.With(expression: _expression, usesMeasured: false);
        }
    }
}
