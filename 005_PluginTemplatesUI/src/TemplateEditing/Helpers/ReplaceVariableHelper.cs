/*
 * Pairs an old and a new variable with a list of affected variables. The list is kept by
 * reference, so items the caller adds after construction remain visible.
 */
using System.Collections.Generic;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.TemplateEditing.Helpers
{
    public class ReplaceVariableHelper
    {
        public ReplaceVariableHelper(Variable oldVariable, Variable newVariable, List<Variable> affectedVariables)
        {
            OldVariable = oldVariable;
            NewVariable = newVariable;
            AffectedVariables = affectedVariables;
        }

        public Variable OldVariable { get; }

        public Variable NewVariable { get; }

        public List<Variable> AffectedVariables { get; }
    }
}
