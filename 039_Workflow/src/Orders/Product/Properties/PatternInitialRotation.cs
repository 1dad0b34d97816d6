/*
 * Holds the initial copy rotation of one pattern in an order line, in degrees. A value is accepted
 * when IsAngleDegreeValue approves it, and ToImmutable converts the text back into a numeric
 * angle.
 */
using System.Globalization;
using System.Reflection;
using Quaneren.Presentation.Core.MarkupExtensions;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;

namespace Workflow.Orders.Product.Properties
{
    [Obfuscation(Exclude = true)]
    public sealed class PatternInitialRotation : PatternProperty
    {
        public PatternInitialRotation(IPropertyTopLevel topLevel, IPropertyParent parent,
            WorkflowPatternInitialRotation property, string patternName)
            : base(topLevel, parent, property, patternName)
        {
        }

        public override string ValueCriteria => global::Workflow.Properties.Resources.ValueCriteriaAngle;

        public override string Nickname => global::Workflow.Properties.Resources.InitialCopyRotation;

        public override object NicknameImageSource => BindImageExtension.Get("RotationalProperty", 16, 16, this);

        public override bool IsValid(string value) => Utilities.Utilities.IsAngleDegreeValue(value);

        public override WorkflowProperty ToImmutable()
        {
            // The text goes through GetAngleValue with 0 as its fallback argument. The column and
            // ReadFromOrder flag are kept as they were.
            return new WorkflowPatternInitialRotation(Utilities.Utilities.GetAngleValue(Value, 0d), Column, ReadFromOrder);
        }
    }
}
