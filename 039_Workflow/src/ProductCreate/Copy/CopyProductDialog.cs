/*
 * Backs the copy-product dialog. It holds the proposed new name and id and checks them against the
 * product rules and the current configuration. It also picks the wording of the copy option from
 * the source product's type. ShowDialog builds this view model, shows CopyProductWindow modally
 * over the main window, and then reads the edited values back from it.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Properties;
using Workflow.Utilities;

namespace Workflow.ProductCreate.Copy
{
    using Resources = global::Workflow.Properties.Resources;

    public class CopyProductDialog : ObservableObject
    {
        private readonly Config _currentConfig;
        private readonly ProductUiContainer _selectedProduct;

        private string _productName;
        private string _productId;

        public CopyProductDialog(string productName, string productId, ProductUiContainer selectedProduct, Config currentConfig)
        {
            _productName = productName;
            _productId = productId;
            _selectedProduct = selectedProduct;
            _currentConfig = currentConfig;
        }

        public string ExistingProductName => _selectedProduct.ProductName;
        public string ExistingProductId => _selectedProduct.ProductId;

        public string ProductName
        {
            get => _productName; 
            set
            {
                // Validity depends on both fields, so each setter also raises a change for
                // HasAllRequiredData; without that, anything bound to it would keep a stale value.
                Set(() => ProductName, ref _productName, value);
                RaisePropertyChanged(() => HasAllRequiredData);
            }
        }

        public string ProductId
        {
            get => _productId;
            set
            {
                Set(() => ProductId, ref _productId, value);
                RaisePropertyChanged(() => HasAllRequiredData);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; ShowDialog reads it once the window has
        /// closed.
        /// </summary>
        public bool CopyPatternsNests { get; set; }

        /// <summary>
        /// Computed from the backing fields on every read; it is true only when both the name rule
        /// and the configuration-aware id rule pass.
        /// </summary>
        public bool HasAllRequiredData => ProductUtilities.IsProductNameValid(_productName) &&
                                          ProductUtilities.IsProductIdValid(_productId, _currentConfig);

        public string MinimumProductIdLengthHintText => string.Format(Resources.MinimumXCharactersHintText, ProductUtilities.MinimumProductIdLength);
        public string MinimumProductNameLengthHintText => string.Format(Resources.MinimumXCharactersHintText, ProductUtilities.MinimumProductNameLength);
        /// <summary>
        /// Nest-based source products get the nests wording; every other product type gets the
        /// patterns wording.
        /// </summary>
        public string CopyPatternsNestsLabel => _selectedProduct.ProductType == Data.Product.ProductType.NestBased ? Resources.CopyNests : Resources.CopyPatterns;

        public static bool ShowDialog(string productName, string productId, ProductUiContainer selectedProduct, Config currentConfig, out string newProductName, out string newProductId, out bool copyPatternsNests)
        {
            var dialog = new CopyProductDialog(productName, productId, selectedProduct, currentConfig);
            var result = new CopyProductWindow { DataContext = dialog, Owner = ApplicationContainer.MainWindow }.ShowDialog();

            // The out values are filled even when the dialog was not confirmed, so callers must
            // check the return value before using them.
            newProductName = dialog._productName;
            newProductId = dialog._productId;
            copyPatternsNests = dialog.CopyPatternsNests;

            // The nullable window result is treated as false when null.
            return result ?? false;
        }
    }
}
