/*
 * Holds a product's order id as a required property. It is seeded from a WorkflowProductOrderId
 * and converts back into one from its current Value and Column. It cannot be removed: CanRemove
 * reports false and Remove throws. Changes to ReadFromOrder raise a notification so bound views
 * refresh.
 */
using GalaSoft.MvvmLight;
using Workflow.Data.Configuration;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;

namespace Workflow.ProductCreate.Properties
{
    /// <summary>
    /// ProductOrderId property
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ProductOrderIdProperty : Property
    {
        /// <inheritdoc />
        public ProductOrderIdProperty(WorkflowProductOrderId property, IPropertyParent parent) : base(parent, property.Name, property.Column, property.Value.ToString(),
            property.ReadFromOrder)
        {
        }

        /// <inheritdoc />
        public override WorkflowProperty ToImmutable()
        {
            // Only Value and Column reach the WorkflowProductOrderId, so ReadFromOrder is not
            // passed to it here.
            return new WorkflowProductOrderId(Value, Column);
        }

        /// <inheritdoc />
        public override bool ReadFromOrder
        {
            set
            {
                _readFromOrder = true;
                RaisePropertyChanged(() => ReadFromOrder);
            }
            get => _readFromOrder;
        }

        /// <inheritdoc />
        public override ColumnType ColumnType => ColumnType.RequiredProductPropertyColumn;

        /// <inheritdoc />
        public override string Nickname => Workflow.Properties.Resources.OrderID;

        /// <inheritdoc />
        public override string ImageName => "RequiredProperty";

        /// <inheritdoc />
        protected override void Remove()
        {
            // CanRemove returns false for this property, and any removal request that still
            // reaches this method fails with an exception.
            throw new System.InvalidOperationException("Order Id property cannot be removed.");
        }

        /// <inheritdoc />
        public override bool CanRemove => false;
    }
}
