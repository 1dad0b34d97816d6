/*
 * Groups old patterns, new patterns and variables into read-only collections. The three
 * constructors cover one variable, one old/new pattern pair, or lists of each.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Templates.Engine;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.TemplateEditing.Helpers
{
    public class MeasuredLengthControlHelper
    {
        /// <summary>
        /// Wraps the single variable in a one-item list and delegates to the list constructor, so
        /// Variables then holds exactly one entry.
        /// </summary>
        public MeasuredLengthControlHelper(TemplatePattern oldPattern, TemplatePattern newPattern, Variable variable) :
        this(oldPattern, newPattern, new List<Variable>() {variable})
        {
        }

        public MeasuredLengthControlHelper(TemplatePattern oldPattern, TemplatePattern newPattern, IList<Variable> variables)
        {
            // ReadOnlyCollection wraps the given list rather than copying it, so later changes to
            // that list show through here; a null list throws.
            Variables = new ReadOnlyCollection<Variable>(variables);
            OldPatterns = new ReadOnlyCollection<TemplatePattern>(new[] { oldPattern });
            NewPatterns = new ReadOnlyCollection<TemplatePattern>(new[] { newPattern });
        }

        /// <summary>
        /// The two pattern lists are not checked against each other, so their lengths may differ.
        /// </summary>
        public MeasuredLengthControlHelper(IList<TemplatePattern> oldPatterns, IList<TemplatePattern> newPatterns, IList<Variable> variables)
        {
            Variables = new ReadOnlyCollection<Variable>(variables);
            OldPatterns = new ReadOnlyCollection<TemplatePattern>(oldPatterns);
            NewPatterns = new ReadOnlyCollection<TemplatePattern>(newPatterns);
        }

        public ReadOnlyCollection<TemplatePattern> OldPatterns { get; }

        public ReadOnlyCollection<TemplatePattern> NewPatterns { get; }

        public ReadOnlyCollection<Variable> Variables { get; }
    }
}
