/*
 * Models a pattern's rotation constraint as a property. It shows localized criteria and nickname
 * text with a 16x16 icon, keeps the value read-only in the editor, and accepts only entries from
 * Constants.RotationValues. It then converts its state back to an immutable
 * WorkflowPatternRotationProperty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Presentation.Core.MarkupExtensions;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Resources;
using Constants = Workflow.Resources.Constants;

namespace Workflow.Orders.Product.Properties
{
    [Obfuscation(Exclude = true)]
    public sealed class PatternRotationProperty : PatternProperty
    {
        public PatternRotationProperty(IPropertyTopLevel topLevel, IPropertyParent parent,
            WorkflowPatternRotationProperty property, string patternName)
            : base(topLevel, parent, property, patternName)
        {
        }

        public override string ValueCriteria => global::Workflow.Properties.Resources.ValueCriteriaRotation;

        public override string Nickname => global::Workflow.Properties.Resources.PatternRotationConstraint;

        public override object NicknameImageSource => BindImageExtension.Get("RotationConstraint", 16, 16, this);

        public override bool IsValueEditable => false;

        public override bool IsValid(string value)
        {
            return Constants.RotationValues.Contains(value);
        }

        protected override IEnumerable<string> GetAdditionalValues(string columnValue)
        {
            // Offers every rotation value except the column's current value and DefaultValue; with
            // values A, B, C, column A and default B, only C is returned.
            return Constants.RotationValues.Except(new[] { columnValue, DefaultValue });
        }

        public override WorkflowProperty ToImmutable()
        {
            // Only Column, Value and ReadFromOrder are carried over; the parent links and pattern
            // name are not passed.
            return new WorkflowPatternRotationProperty(Column, Value, ReadFromOrder);
        }
    }
}
