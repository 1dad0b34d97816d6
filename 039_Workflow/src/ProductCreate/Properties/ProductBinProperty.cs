/*
 * Holds a product's bin id as an editable property. It is built from a WorkflowProductBin and
 * turns back into one from its current Value and Column. Removing it toggles the bin on the owning
 * product, which is kept as a typed reference for that call. Changes to ReadFromOrder raise a
 * change notification so bound views refresh.
 */
using GalaSoft.MvvmLight;
using Workflow.Data.Configuration;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;

namespace Workflow.ProductCreate.Properties
{
    /// <summary>
    /// ProductBin property
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class ProductBinProperty : Property
    {
        /// <summary>
        /// Typed product reference kept only so that Remove can call ToggleBin.
        /// </summary>
        private readonly IProduct _parent;
        public ProductBinProperty(WorkflowProductBin property, IProduct parent) : base(parent, property.Name, property.Column, property.Value.ToString(),
            property.ReadFromOrder)
        {
            _parent = parent;
        }

        /// <inheritdoc />
        public override WorkflowProperty ToImmutable()
        {
            // Only Value and Column are passed on, so ReadFromOrder is not handed to
            // WorkflowProductBin here.
            return new WorkflowProductBin(Value, Column);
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
        public override ColumnType ColumnType => ColumnType.OptionalProductBinColumn;

        /// <inheritdoc />
        public override string Nickname => Workflow.Properties.Resources.BinId;

        /// <inheritdoc />
        public override string ImageName => "BinProperty";

        /// <inheritdoc />
        protected override void Remove()
        {
            // Removal goes through the product's bin toggle and does not drop this object
            // directly.
            _parent.ToggleBin();
        }

        /// <inheritdoc />
        public override bool CanRemove => true;
    }
}
