/*
 * Event data for a close: a read-only collection of template patterns and a generate flag, both
 * fixed in the constructor and never changed afterwards.
 */
using System;
using System.Collections.Generic;
using Templates.Engine;

namespace Plugin.Templates.UI.TemplateEditing
{
    public class TemplatesClosedEventArgs : EventArgs
    {
        public TemplatesClosedEventArgs(IReadOnlyCollection<TemplatePattern> templatePatterns, bool generate)
        {
            TemplatePatterns = templatePatterns;
            Generate = generate;
        }

        public IReadOnlyCollection<TemplatePattern> TemplatePatterns { get; }

        public bool Generate { get; }
    }
}
