/*
 * Carries a pattern-to-pattern dictionary and an expose flag together through get-only properties,
 * both stored exactly as passed in.
 */
using System.Collections.Generic;
using Templates.Engine;

namespace Plugin.Templates.UI.TemplateEditing.Helpers
{
    public class ExposeInteriorPointsHelper
    {
        public ExposeInteriorPointsHelper(Dictionary<TemplatePattern, TemplatePattern> patternChanges, bool expose)
        {
            PatternChanges = patternChanges;
            Expose = expose;
        }

        public bool Expose { get; }
        public Dictionary<TemplatePattern, TemplatePattern> PatternChanges { get; }
    }
}
