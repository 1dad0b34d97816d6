/*
 * Result containers for problems found in a template: per-pattern lists of removed groups and
 * controls, and removed variables with a reason and a name-validity result. TemplateErrorResult
 * collects both kinds.
 */
using Quaneren.Core;
using Templates.Engine.Controls;
using Templates.Engine.Groups;
using Templates.Engine.Variables;
using System.Collections.Generic;
using System.Linq;
using Group = Templates.Engine.Groups.Group;

namespace Templates.Engine
{
    public class TemplatePatternErrorResult
    {
        public List<Group> RemovedGroups { get; } = new List<Group>();
        public List<Control> RemovedControls { get; } = new List<Control>();

        public TemplatePatternErrorResult(TemplatePattern pattern)
        {
            Pattern = pattern;
        }

        public TemplatePattern Pattern { get; }

        /// <summary>
        /// True when either removed list has at least one entry.
        /// </summary>
        public bool AnyDataRemoved => RemovedGroups.Any() || RemovedControls.Any();
    }

    public class VariableErrorResult
    {
        public VariableErrorResult(Variable variable, VariableRemovedReason reason, VariableNameValidityResult nameDetails)
        {
            Variable = variable;
            Reason = reason;
            NameValidity = nameDetails;
        }

        public Variable Variable { get; }

        public VariableRemovedReason Reason { get; }

        public VariableNameValidityResult NameValidity { get; }
    }

    public class TemplateErrorResult
    {
        public List<TemplatePatternErrorResult> PatternErrors { get; } = new List<TemplatePatternErrorResult>();

        /// <summary>
        /// Starts as an empty list. It has a setter, so the whole list can be replaced at once
        /// instead of being filled in.
        /// </summary>
        public IReadOnlyList<VariableErrorResult> RemovedVariables { get; set; } = new List<VariableErrorResult>();
    }
}
