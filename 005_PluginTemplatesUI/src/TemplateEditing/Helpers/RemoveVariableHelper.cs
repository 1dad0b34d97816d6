/*
 * Holds the variables to remove and a flag for removing controls. Each instance also gets two
 * empty dictionaries, a pattern mapping and a name-to-flag map, for callers to fill after
 * construction.
 */
using System.Collections.Generic;
using Templates.Engine;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.TemplateEditing.Helpers
{
    public class RemoveVariableHelper
    {
        public RemoveVariableHelper(IReadOnlyList<Variable> variables, bool removeControls)
        {
            Variables = variables;
            RemoveControls = removeControls;
        }

        public bool RemoveControls { get; }
        public IReadOnlyList<Variable> Variables { get; }

        public Dictionary<TemplatePattern, TemplatePattern> PatternChanges { get; } = new Dictionary<TemplatePattern, TemplatePattern>();
        public Dictionary<string, bool> BasicDataMap { get; } = new Dictionary<string, bool>();
    }
}
