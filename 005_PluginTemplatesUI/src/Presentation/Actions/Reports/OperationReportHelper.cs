/*
 * Builds the text of undoable template-operation reports. A static helper turns patterns, pattern
 * pairs and variables into newline-separated lists under an optional header. Several
 * OperationReport subclasses call it in their constructors to fill Details once. Title,
 * Description and ImageName come from resources, constructor arguments or fixed image names. Every
 * report passes null, null to its base, and SelectPatternsByMarqueeReport can also be rebuilt from
 * a pattern collection through WithDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaneren.Core;
using Plugin.Templates.UI.Properties;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Controls.Modifiers;
using Templates.Engine.Variables;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public static class OperationReportHelper
    {
        /// <summary>
        /// Falls back to "No Name" when the name is null, empty or only whitespace; only the
        /// single-sequence list uses this, while the paired lists print Name as it is.
        /// </summary>
        private static string GetPatternName(Pattern pattern)
        {
            if (!string.IsNullOrWhiteSpace(pattern.Name))
                return pattern.Name;

            return "No Name";
        }

        public static string BuildPatternIdentificationList(string header, IEnumerable<Pattern> patterns)
        {
            var sb = new StringBuilder();

            foreach (var p in patterns)
            {
                // Each entry is one line made of the upper-cased PersistentId, a colon and the
                // quoted name, so a pattern named Frame ends its line with ": "Frame"".
                sb.Append(p.PersistentId.ToString().ToUpper());
                sb.Append(": \"");
                sb.Append(GetPatternName(p));
                sb.Append("\"\n");
            }

            // The trim drops the newline left after the last entry; with no patterns the result is
            // the header plus one "\n", or an empty string when there is no header.
            if (!string.IsNullOrEmpty(header))
                return $"{header}\n{sb.ToString().TrimEnd(new[] {'\n'})}";

            return $"{sb.ToString().TrimEnd(new[] {'\n'})}";
        }

        public static string BuildPatternIdentificationList(string header, IEnumerable<Pattern> oldPatterns, IEnumerable<Pattern> newPatterns)
        {
            var sb = new StringBuilder();

            // Zip pairs old and new patterns by position and stops at the shorter sequence, so
            // patterns beyond that length on either side are not listed.
            foreach (var p in oldPatterns.Zip(newPatterns, (p1, p2) => new {Old = p1, New = p2}))
            {
                sb.AppendLine($"Old: {p.Old.PersistentId.ToString().ToUpper()}: \"{p.Old.Name}\"");
                sb.AppendLine($"New: {p.New.PersistentId.ToString().ToUpper()}: \"{p.New.Name}\"");
            }

            if (!string.IsNullOrEmpty(header))
                return $"{header}\n{sb.ToString().TrimEnd(new[] {'\n'})}";
            
            return $"{sb.ToString().TrimEnd(new[] { '\n' })}";
        }

        public static string BuildPatternIdentificationList(string header, IDictionary<Guid, TemplatePattern> oldPatterns, IDictionary<Guid, TemplatePattern> newPatterns)
        {
            var sb = new StringBuilder();

            // Dictionaries are zipped in enumeration order, not matched by key, so an Old and New
            // line in one pair may show different Guids; as above, extra entries past the shorter
            // dictionary are dropped.
            foreach (var p in oldPatterns.Zip(newPatterns, (p1, p2) => new {Old = p1, New = p2}))
            {
                // The name is read through a cast of the TemplatePattern value to Pattern, and
                // each line also reports how many controls that pattern holds.
                sb.AppendLine($"Old: {p.Old.Key.ToString().ToUpper()}: \"{((Pattern)p.Old.Value).Name}\" Control Count: {p.Old.Value.Controls.ControlCount}");
                sb.AppendLine($"New: {p.New.Key.ToString().ToUpper()}: \"{((Pattern)p.New.Value).Name}\" Control Count: {p.New.Value.Controls.ControlCount}");
            }

            if (!string.IsNullOrEmpty(header))
                return $"{header}\n{sb.ToString().TrimEnd(new[] {'\n'})}";

            return $"{sb.ToString().TrimEnd(new[] {'\n'})}";
        }

        public static string BuildVariableList(string header, IEnumerable<Variable> variables)
        {
            var sb = new StringBuilder();

            foreach (var v in variables)
            {
                // A variable named width with expression a+2 becomes the line WIDTH: "a+2"; the
                // expression is written unchanged and unescaped.
                sb.Append(v.Name.ToUpper());
                sb.Append(": \"");
                sb.Append(v.Expression);
                sb.Append("\"\n");
            }

            if (!string.IsNullOrEmpty(header))
                return $"{header}\n{sb.ToString().TrimEnd(new[] {'\n'})}";

            return $"{sb.ToString().TrimEnd(new[] {'\n'})}";
        }

        /// <summary>
        /// Titles read as prefix, offset type, then type label, e.g. prefix "Add" on an Extender
        /// gives "Add", the offset type and the Extender resource. Checks run in order, so the
        /// first matching type wins. Enhancers and Modifiers get an empty label, which leaves a
        /// trailing space, and any other control type throws ArgumentException.
        /// </summary>
        public static string GetControlTitle(string prefix, Control control)
        {
            string controlTypeName;
            if (control is Extender)
                controlTypeName = Resources.Extender;
            else if (control is AngleConstraint || control is DirectionalConstraint)
                controlTypeName = Resources.Constraint;
            else if (control is Adjuster)
                controlTypeName = Resources.Adjuster;
            else if (control is Expander)
                controlTypeName = Resources.Expander;
            else if (control is Enhancer || control is Modifier)
                controlTypeName = "";
            else
                throw new ArgumentException("Control must be of a known type.");

            return $"{prefix} {ControlOffsetProvider.GetOffsetType(control)} {controlTypeName}";

        }
    }

    public class ModifyVariablesReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        public ModifyVariablesReport(IEnumerable<Variable> vars) : base(null, null)
        {
            // The variables are listed under the fixed header "Replaced Variables"; title and
            // description come from fixed resources.
            this.Details = OperationReportHelper.BuildVariableList("Replaced Variables", vars);
        }

        public override string Title => Resources.ReplaceVariableReportTitle;
        public override string Description => Resources.ReplaceVariableReportDescription;
        public override string ImageName => "Properties";
        public override string Details { get; }
    }

    public class AddVariableReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        public AddVariableReport(Variable var, bool isBasic) : base(null, null)
        {
            // The variable's name is the single format argument of the description resource.
            this.Description = string.Format(Resources.AddVariableReportDescription, var.Name);
            this.Details = OperationReportHelper.BuildVariableList("Added Variable", new[] {var});
            // Basic variables show the "Variables" image; all others show "Parameters".
            this.ImageName = isBasic ? "Variables" : "Parameters";
        }

        public override string Title => Resources.AddVariableReportTitle;
        public override string Description { get; }
        public override string ImageName { get; }
        public override string Details { get; }
    }

    public class RunEngineReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        public RunEngineReport(string title, string description, bool forward, IDictionary<Guid, TemplatePattern> oldPatterns, IDictionary<Guid, TemplatePattern> newPatterns, VariableCollection basicData, VariableCollection variables) : base(null, null)
        {
            this.Title = title;
            this.Description = description;
            _forward = forward;

            // Details joins three sections with "\n": pattern pairs, basic data, then variables.
            // Each section keeps its header even when its list is empty, so with no variables the
            // text ends in "Variables\n".
            var sb = new StringBuilder();

            sb.Append(OperationReportHelper.BuildPatternIdentificationList("Template Patterns", oldPatterns, newPatterns));
            sb.Append("\n");

            // VariableCollection is passed where IEnumerable<Variable> is expected, so each
            // variable in it is listed in collection order.
            sb.Append(OperationReportHelper.BuildVariableList("Basic Data", basicData));
            sb.Append("\n");

            sb.Append(OperationReportHelper.BuildVariableList("Variables", variables));

            this.Details = sb.ToString();
        }

        private readonly bool _forward;
        public override string Title { get; }
        public override string Description { get; }
        /// <summary>
        /// The forward flag only picks the image: "ApplyVariablesOn" when true, "ApplyVariablesOff"
        /// when false.
        /// </summary>
        public override string ImageName => _forward ? "ApplyVariablesOn" : "ApplyVariablesOff";
        public override string Details { get; }
    }

    public class SelectAllPatternsReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        public SelectAllPatternsReport(IEnumerable<Pattern> patterns) : base(null, null)
        {
            // An empty header makes Details just the ID-and-name lines with no title line.
            this.Details = OperationReportHelper.BuildPatternIdentificationList("", patterns);
        }

        public override string Title => Quaneren.Presentation.Core.Properties.Resources.SelectAllPatterns;
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.SelectAllPatternsReportDescription;
        public override string ImageName => "SelectAll";
        public override string Details { get; }
    }

    public class SelectPatternsByMarqueeReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        /// <summary>
        /// Leaves Details null and sets no items; WithDetails is the way to get a filled report
        /// from this instance.
        /// </summary>
        public SelectPatternsByMarqueeReport() : base(null, null)
        {
        }

        public SelectPatternsByMarqueeReport(IReadOnlyCollection<Pattern> patterns) : base(null, null)
        {
            // The collection is enumerated twice, once by SetItems and once for Details, so it is
            // taken as IReadOnlyCollection rather than a one-pass sequence.
            this.SetItems(patterns);
            this.Details = OperationReportHelper.BuildPatternIdentificationList("", patterns);
        }

        public override string Title => GetTitle(Quaneren.Presentation.Core.Properties.Resources.SelectPatternByMarqueeReportTitle, Quaneren.Presentation.Core.Properties.Resources.SelectPatternsByMarqueeReportTitle);
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.SelectPatternsByMarqueeReportDescription;
        public override string ImageName => "MarqueeSelect";
        public override string Details { get; }

        public override Quaneren.Presentation.Core.UndoRedo.OperationReport WithDetails(object details)
        {
            // Any argument that is not an IReadOnlyCollection<Pattern>, including null, returns
            // this same report unchanged; a matching collection yields a new report built from it.
            return (details is IReadOnlyCollection<Pattern> data) ? new SelectPatternsByMarqueeReport(data) : this;
        }
    }

    public class RemoveVariablesReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        public RemoveVariablesReport(string title, string description, IEnumerable<Variable> vars) : base(null, null)
        {
            this.Title = title;
            this.Description = description;

            // Unlike the other variable reports, title and description come from the caller; only
            // the "Removed Variables" header and the "Delete" image are fixed.
            this.Details = OperationReportHelper.BuildVariableList("Removed Variables", vars);
        }

        public override string Title { get; }
        public override string Description { get; }
        public override string ImageName => "Delete";
        public override string Details { get; }
    }
}
