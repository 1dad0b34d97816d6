/*
 * Edits a template variable of text type that accepts any input: IsValid returns true for every
 * value and ValueCriteria is an empty string.
 */
using System.Reflection;
using Templates.Engine;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Properties;

namespace Workflow.Orders.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class ProductTemplatesStringVariableProperty : TemplatesProperty
    {
        public ProductTemplatesStringVariableProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProductTemplatesVariable property) : base(topLevel, parent, property)
        {
        }

        public override string Nickname => Resources.TemplatesTextVariable;

        public override string ValueCriteria => string.Empty;

        public override bool IsValid(string value) => true;

        /// <summary>
        /// The text is stored exactly as given, typed String, together with the inherited Name,
        /// Column and ReadFromOrder values.
        /// </summary>
        public override WorkflowProperty ToImmutable() => new WorkflowProductTemplatesVariable(Name, Value, WorkflowTemplatesVariableType.String, Column, ReadFromOrder);
    }
}
