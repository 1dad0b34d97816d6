using System.Reflection;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;

namespace Workflow.Orders.Product.Properties
{
    /// <summary>
    /// Base for the properties of one pattern in an order; the pattern's name identifies the item.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class PatternProperty : Property
    {
        private readonly string _patternName;

        protected PatternProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProperty property, string patternName)
            : base(topLevel, parent, property)
        {
            _patternName = patternName;
        }

        public override string PropertyItemName => _patternName;
    }
}
