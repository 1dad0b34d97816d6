/*
 * Bundles four variable collections into one object with get-only properties: an old pair and a
 * new pair, each made of basic data and variables.
 */
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.TemplateEditing.Helpers
{
    public class ImportVariablesHelper
    {
        /// <summary>
        /// All four parameters share one type, so swapping arguments still compiles. The order is
        /// old basic data, old variables, new basic data, new variables.
        /// </summary>
        public ImportVariablesHelper(VariableCollection oldBasicData, VariableCollection oldVariables, VariableCollection newBasicData, VariableCollection newVariables)
        {
            OldBasicData = oldBasicData;
            OldVariables = oldVariables;
            NewBasicData = newBasicData;
            NewVariables = newVariables;
        }

        public VariableCollection OldBasicData { get; }
        public VariableCollection OldVariables { get; }
        public VariableCollection NewBasicData { get; }
        public VariableCollection NewVariables { get; }
    }
}
