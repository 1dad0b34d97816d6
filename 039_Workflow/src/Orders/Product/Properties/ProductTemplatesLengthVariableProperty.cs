/*
 * Edits a template variable of length type. Input is accepted only when the IsDouble extension
 * reports a number, and ToImmutable stores the Value text as a Length variable.
 */
using System.Reflection;
using Quaneren.Presentation.Core.ExtensionMethods;
using Templates.Engine;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Properties;

namespace Workflow.Orders.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class ProductTemplatesLengthVariableProperty : TemplatesProperty
    {
        public ProductTemplatesLengthVariableProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProductTemplatesVariable property) : base(topLevel, parent, property)
        {
        }

        public override string Nickname => Resources.TemplatesLengthVariable;

        public override string ValueCriteria => Resources.ValueCriteriaNumber;

        public override bool IsValid(string value) => value.IsDouble();

        /// <summary>
        /// Unlike the angle variant, the text is not parsed or reformatted, so a value such as
        /// "10.0" keeps its spelling, along with the inherited Name, Column and ReadFromOrder.
        /// </summary>
        public override WorkflowProperty ToImmutable() => new WorkflowProductTemplatesVariable(Name, Value, WorkflowTemplatesVariableType.Length, Column, ReadFromOrder);
    }
}
