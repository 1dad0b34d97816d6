/*
 * Carries a new variable, an optional old one and a basic-data flag; the flag is fixed at
 * construction.
 */
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.TemplateEditing.Helpers
{
    public class VariableHelper
    {
        /// <summary>
        /// With this constructor OldVariable stays null. Both variable properties stay settable
        /// afterwards, unlike IsBasicData.
        /// </summary>
        public VariableHelper(Variable newVariable, bool isBasicData)
        {
            NewVariable = newVariable;
            IsBasicData = isBasicData;
        }

        public VariableHelper(Variable oldVariable, Variable newVariable, bool isBasicData)
        {
            NewVariable = newVariable;
            OldVariable = oldVariable;
            IsBasicData = isBasicData;
        }

        public bool IsBasicData { get; }

        public Variable NewVariable { get; set; }

        public Variable OldVariable { get; set; }
    }
}
