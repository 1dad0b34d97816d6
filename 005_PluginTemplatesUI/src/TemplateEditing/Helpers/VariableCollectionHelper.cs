/*
 * Couples a variable collection with a flag telling whether it is basic data, both set once in the
 * constructor.
 */
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.TemplateEditing.Helpers
{
    public class VariableCollectionHelper
    {
        public VariableCollectionHelper(VariableCollection variables, bool isBasicData)
        {
            Variables = variables;
            IsBasicData = isBasicData;
        }

        public bool IsBasicData { get; }

        public VariableCollection Variables { get; }
    }
}
