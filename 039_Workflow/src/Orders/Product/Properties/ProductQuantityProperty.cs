/*
 * Defines the two product-level properties of an order line: its quantity and its order id. Both
 * show an empty item name, because they belong to the product rather than to a material or
 * pattern. Each one validates its text and writes the value back with its column through
 * ToImmutable.
 */
using System.Reflection;
using Quaneren.Presentation.Core.MarkupExtensions;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Properties;

namespace Workflow.Orders.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class ProductQuantityProperty : Property
    {
        public ProductQuantityProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProductQuantity property) : base(topLevel, parent, property)
        {
        }

        /// <summary>
        /// A quantity is a whole number of at least one.
        /// </summary>
        public override bool IsValid(string value) => int.TryParse(value, out var quantity) && quantity > 0;

        public override string ValueCriteria => Resources.ValueCriteriaNumber;

        /// <summary>
        /// Value must hold an integer here, because int.Parse throws for text such as "abc". A
        /// value of 0 or -2 would still parse, since only IsValid enforces the lower bound.
        /// </summary>
        public override WorkflowProperty ToImmutable() => new WorkflowProductQuantity(int.Parse(Value), Column);

        public override string Nickname => Resources.Quantity;

        public override object NicknameImageSource => BindImageExtension.Get("RequiredProperty", 16, 16, this);

        public override string PropertyItemName => string.Empty;
    }

    [Obfuscation(Exclude = true)]
    public class ProductOrderIdProperty : Property
    {
        public ProductOrderIdProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProductOrderId property) : base(topLevel, parent, property)
        {
        }

        /// <summary>
        /// An empty, null or whitespace-only value such as "  " is rejected; any other text is
        /// accepted.
        /// </summary>
        public override bool IsValid(string value) => !string.IsNullOrWhiteSpace(value);

        public override string ValueCriteria => Resources.ValueCriteriaCantBeEmpty;

        public override WorkflowProperty ToImmutable() => new WorkflowProductOrderId(Value, Column);

        public override string Nickname => Resources.OrderID;

        public override object NicknameImageSource => BindImageExtension.Get("RequiredProperty", 16, 16, this);

        public override string PropertyItemName => string.Empty;
    }
}
