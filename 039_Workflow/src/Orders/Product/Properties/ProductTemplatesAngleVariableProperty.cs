/*
 * Edits a template variable of angle type. Input must pass the shared angle-in-degrees check, and
 * on conversion the value is parsed through GetAngleValue instead of being stored as typed.
 */
using System.Globalization;
using System.Reflection;
using Templates.Engine;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Properties;
using Workflow.Utilities;

namespace Workflow.Orders.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class ProductTemplatesAngleVariableProperty : TemplatesProperty
    {
        public ProductTemplatesAngleVariableProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProductTemplatesVariable property) : base(topLevel, parent, property)
        {
        }

        public override string Nickname => Resources.TemplatesAngleVariable;

        public override string ValueCriteria => Resources.ValueCriteriaAngle;

        public override bool IsValid(string value) => Utilities.Utilities.IsAngleDegreeValue(value);

        /// <summary>
        /// The parsed angle, with 0 as GetAngleValue's second argument, is formatted with the
        /// invariant culture, so 12.5 is stored as "12.5" whatever the user's locale; Name, Column
        /// and ReadFromOrder carry over.
        /// </summary>
        public override WorkflowProperty ToImmutable() => new WorkflowProductTemplatesVariable(Name, Utilities.Utilities.GetAngleValue(Value, 0d).ToString(CultureInfo.InvariantCulture), WorkflowTemplatesVariableType.Angle, Column, ReadFromOrder);
    }
}
