using System.Reflection;
using Quaneren.Presentation.Core.MarkupExtensions;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;

namespace Workflow.Orders.Product.Properties
{
    /// <summary>
    /// Base for the templates variables of a product in an order; the variable's name identifies
    /// the item.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class TemplatesProperty : Property
    {
        protected TemplatesProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProductTemplatesVariable property)
            : base(topLevel, parent, property)
        {
        }

        public override object NicknameImageSource => BindImageExtension.Get("TemplatesVariable", 16, 16, this);

        public override string PropertyItemName => Name;
    }
}
