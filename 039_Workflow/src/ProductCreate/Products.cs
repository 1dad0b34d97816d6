/*
 * Backs the products screen: it keeps a cached list of product summaries in step with the .wprod
 * files in the configured product directory, filters that list by tags and search text for
 * display, and drives creating, copying, editing, importing and deleting products. Configuration
 * events rebuild the cache and re-point a FileSystemWatcher, whose handlers load files off the UI
 * thread and hand them to the dispatcher to update ProductCache.Default. Each change to the cache
 * ends in RefreshFilterTags or RefreshFilteredProducts, which drop the lazily built filter and
 * result lists so the next read rebuilds them. Commands are lazily created relay commands whose
 * can-execute checks read the selection, the entered id and name, and the create mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Actipro;
using Quaneren.Common.UI.Progress;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.RibbonInterface;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Data.FileSource;
using Workflow.Data.Product;
using Workflow.ProductCreate.Caching;
using Workflow.ProductCreate.Copy;
using Workflow.ProductCreate.Import;
using Workflow.ProductCreate.Interfaces;
using Workflow.ProductCreate.Views;
using Workflow.Properties;
using static Workflow.Security.Rights;
using Workflow.Utilities;
using Workflow.View.ViewModel;
using Path = System.IO.Path;

namespace Workflow.ProductCreate
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// View model for the product list and product creation; it also reports focus requests and
    /// exposes a gradually populated result list through its base class.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class Products : PopulatingCollectionObject, IProducts, IFocusable
    {
        #region Members

        /// <summary>
        /// Source of the configuration; every path, validity check and column configuration list is
        /// read from it on demand, so changes in the config are seen at the next call.
        /// </summary>
        private readonly ConfigFileSource _configFileSource;
        /// <summary>
        /// Watches the product directory for .wprod files; replaced on each configuration change
        /// and paused while this class writes product files itself.
        /// </summary>
        private FileSystemWatcher _productFileWatcher;

        /// <summary>
        /// Index values of SelectedProductTypeIndex: 0 selects a pattern-based product, 1 a
        /// nest-based one.
        /// </summary>
        private const int PatternTypeIndex = 0;
        private const int NestTypeIndex = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// Loads the product cache if one exists, starts the directory watcher, subscribes to the
        /// three configuration events and picks the initial column configuration.
        /// </summary>
        public Products(ConfigFileSource configFileSource, IToolCollectionSource toolCollectionSource)
        {
            ToolCollectionSource = toolCollectionSource;
            _configFileSource = configFileSource;
            // The load result is ignored here; GetProducts checks it again on the first tab
            // selection and rebuilds the cache if loading fails.
            if (!ProductCache.NoCacheAvailable)
            {
                ProductCache.LoadCacheWithNullOnFailure();
            }

            SetUpNewProductWatcher();

            // Path changes and general configuration changes take the same route, which also
            // re-reads column configurations.
            _configFileSource.ProductCreationPathsChanged += ProductCreationPathsChanged;
            _configFileSource.ConfigurationChanged += ConfigurationChanged;
            _configFileSource.ColumnConfigurationChanged += ColumnConfigurationChanged;
            
            // Assigned to the field directly because no view is bound yet, so no change
            // notification is needed.
            _columnConfigurations = configFileSource.GetConfig().ColumnConfigurationList;
            // Prefers the column configuration saved in the user settings; if that name is no
            // longer in the list, the first entry is taken, or null if the list is empty.
            _selectedColumnConfiguration = _columnConfigurations.FirstOrDefault(c => c == AppSettings.Default.ColumnConfigurationName) ?? _columnConfigurations.FirstOrDefault();
        }

        #endregion

        #region IWorkspace Interface

        /// <summary>
        /// Raised so the hosting view can move keyboard focus to this workspace.
        /// </summary>
        public event EventHandler FocusRequested;

        public void Focus() =>
            FocusRequested?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Passes a caller-chosen state object along so the view can pick what to focus.
        /// </summary>
        public void Focus(object state) =>
            FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));

        #endregion

        public IToolCollectionSource ToolCollectionSource { get; }

        /// <summary>
        /// Builds the minimum-length hint by putting the required id length into the shared
        /// resource text.
        /// </summary>
        public string MinimumProductIdLengthHintText =>
            string.Format(Resources.MinimumXCharactersHintText, ProductUtilities.MinimumProductIdLength);

        public string MinimumProductNameLengthHintText =>
            string.Format(Resources.MinimumXCharactersHintText, ProductUtilities.MinimumProductNameLength);

        #region Product

        private FrameworkElement _editingView;
        private FrameworkElement _creatingView;

        /// <summary>
        /// Returns the properties view while a product is open and the product list otherwise; each
        /// view is created once with this object as its data context and then reused.
        /// </summary>
        public FrameworkElement ProductPropertiesView
        {
            get
            {
                if (IsEditingProduct)
                {
                    return _editingView ?? (_editingView = new ProductPropertiesView
                    {
                        DataContext = this
                    });
                }

                return _creatingView ?? (_creatingView = new ProductList
                {
                    DataContext = this
                });
            }
        }

        private Product _currentProduct;

        /// <summary>
        /// Setting a different product switches both the displayed view and the ribbon: an open
        /// product selects the first tab of the first contextual tab group, clearing it navigates
        /// back to the products tab.
        /// </summary>
        public Product CurrentProduct
        {
            get { return _currentProduct; }
            set
            {
                // Set returns false when the value is unchanged, so assigning the same product
                // neither raises events nor touches the ribbon.
                if (!Set(() => CurrentProduct, ref _currentProduct, value)) return;
                RaisePropertyChanged(() => ProductPropertiesView);
                RaisePropertyChanged(() => IsEditingProduct);

                if (IsEditingProduct)
                {
                    // Only the ribbon manager of the concrete ribbon type exposes the contextual
                    // tabs; with any other manager the tab selection is skipped.
                    if (Composition.ApplicationContainer.Default.Resolve<RibbonManager>() is ActiproRibbonManager actiproRibbonManager)
                    {
                        actiproRibbonManager.Ribbon.SelectedTab = (Tab)actiproRibbonManager.Ribbon.ContextualTabGroups.First().Items[0];
                    }
                }
                else
                {
                    Composition.ApplicationContainer.Default.Resolve<MainWindowContext>().GoToView("ProductsTab");
                }
            }
        }

        /// <summary>
        /// True while any product (new, copied or edited) is open in the properties view.
        /// </summary>
        public bool IsEditingProduct => _currentProduct != null;

        /// <summary>
        /// Falls back to pattern-based when no product is open.
        /// </summary>
        public ProductType ProductType => CurrentProduct?.ProductType ?? ProductType.PatternBased;

        private int _selectedProductTypeIndex;

        /// <summary>
        /// 0 or 1, see PatternTypeIndex and NestTypeIndex; CreateProduct reads it to choose the
        /// type of a new product.
        /// </summary>
        public int SelectedProductTypeIndex
        {
            get { return _selectedProductTypeIndex; }
            set { Set(() => SelectedProductTypeIndex, ref _selectedProductTypeIndex, value); }
        }

        /// <summary>
        /// Whether a copy made from an existing product also takes over its patterns and nests;
        /// passed into the copying Product constructor.
        /// </summary>
        public bool CopyPatternsNests { get; set; }

        #endregion

        #region Editing

        /// <summary>
        /// Reads and writes CreateMode as a checkbox-style flag; turning it on also takes the
        /// product type and, if still available, the column configuration from the selected
        /// product.
        /// </summary>
        public bool StartWithExisting
        {
            get { return CreateMode == Mode.Existing; }
            set
            {
                if (value)
                {
                    CreateMode = Mode.Existing;
                    SelectedProductTypeIndex = GetTypeIndexFromExisting();
                    // The selected product's column configuration is only applied when it is still
                    // in the current configuration list, so a removed configuration is never
                    // selected.
                    if (_selectedProduct != null && ColumnConfigurations.Contains(_selectedProduct.ColumnConfigurationName))
                    {
                        SelectedColumnConfiguration = _selectedProduct.ColumnConfigurationName;
                    }
                }
                else
                {
                    CreateMode = Mode.CreateNew;
                }
            }
        }

        private Mode _createMode;

        /// <summary>
        /// Dependent flags are raised on every assignment, even when the mode is unchanged.
        /// </summary>
        public Mode CreateMode
        {
            get { return _createMode; }
            set
            {
                _createMode = value;
                RaisePropertyChanged(() => CreateMode);
                RaisePropertyChanged(() => StartWithExisting);
                RaisePropertyChanged(() => CreateNew);
                // ProductIdValid is refreshed here although it does not read the mode, so bound
                // validation redraws whenever the mode switches.
                RaisePropertyChanged(() => ProductIdValid);
            }
        }

        private string _productName;

        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (value == _productName) return;
                _productName = value;
                RaisePropertyChanged(() => ProductName);
            }
        }

        private string _productId;

        /// <summary>
        /// Stored value is the file-name-safe form of the input, because the id is also the name of
        /// the product's .wprod file; a value equal to the current one returns before sanitizing.
        /// </summary>
        public string ProductId
        {
            get { return _productId; }
            set
            {
                if (value == _productId) return;
                _productId = SanitizeFileName(value);
                RaisePropertyChanged(() => ProductId);
                RaisePropertyChanged(() => ProductIdValid);
            }
        }

        /// <summary>
        /// Re-checked against the current configuration on each read.
        /// </summary>
        public bool ProductIdValid => ProductUtilities.IsProductIdValid(ProductId, _configFileSource.GetConfig());

        /// <summary>
        /// True for both ways of creating a product, false for Mode.None and Mode.Edit.
        /// </summary>
        public bool CreateNew => CreateMode == Mode.Existing || CreateMode == Mode.CreateNew;

        /// <summary>
        /// Opens the stored product file for the given id for editing; returns null when the file
        /// cannot be loaded.
        /// </summary>
        private Product LoadProduct(string id)
        {
            WorkflowProduct loadedProduct = WorkflowProduct.Load(ProjectUtilities.GetProductPath(id));
            if (loadedProduct != null)
            {
                return new Product(this, loadedProduct);
            }

            return null;
        }

        /// <summary>
        /// Reads the file of the source product isLoadedFrom but builds a new product under the new
        /// id, with the entered product name and the CopyPatternsNests choice.
        /// </summary>
        private Product LoadProduct(string id, string isLoadedFrom)
        {
            WorkflowProduct loadedProduct = WorkflowProduct.Load(ProjectUtilities.GetProductPath(isLoadedFrom));
            if (loadedProduct != null)
            {
                return new Product(this, id, loadedProduct, CopyPatternsNests, ProductName);
            }

            return null;
        }

        /// <summary>
        /// Maps the selected product's type to a type index; with nothing selected it falls back to
        /// the pattern-based index, and any other product type throws.
        /// </summary>
        private int GetTypeIndexFromExisting()
        {
            if (SelectedProduct == null)
            {
                return PatternTypeIndex;
            }

            switch (SelectedProduct.ProductType)
            {
                case ProductType.PatternBased:
                    return PatternTypeIndex;
                case ProductType.NestBased:
                    return NestTypeIndex;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Replaces each character that Path.GetInvalidFileNameChars reports as invalid with the
        /// replacement character, keeping the length unchanged; for example "A:1?" becomes "A_1_".
        /// The input must not be null.
        /// </summary>
        private static string SanitizeFileName(string fileName, char replacementChar = '_')
        {
            var invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());
            char[] chars = fileName.ToCharArray();
            for (int i = 0, n = chars.Length; i < n; i++)
            {
                if (invalidChars.Contains(chars[i]))
                    chars[i] = replacementChar;
            }
            return new string(chars);
        }
        #endregion

        #region Filtering

        private string _searchString;
        /// <summary>
        /// Every assignment rebuilds the filtered list and updates the clear-search command, even
        /// when the text did not change.
        /// </summary>
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                Set(() => SearchString, ref _searchString, value);
                RefreshFilteredProducts();
                ClearSearchCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Chooses which field the search text is matched against: name, id or either.
        /// </summary>
        public ProductSearchLabels SearchLabel { get; set; }

        private RelayCommand _clearSearchCommand;
        /// <summary>
        /// Enabled only while the search text has non-whitespace characters.
        /// </summary>
        public RelayCommand ClearSearchCommand => _clearSearchCommand ??
                                                  (_clearSearchCommand = new RelayCommand(ClearSearch,
                                                      HasSearchString));

        private bool HasSearchString()
        {
            return !string.IsNullOrWhiteSpace(SearchString);
        }

        private void ClearSearch()
        {
            // Goes through the property setter so the list is rebuilt and the clear command
            // disabled.
            SearchString = "";
        }

        /// <summary>
        /// Names of the tag filters the user has switched on.
        /// </summary>
        private List<string> GetSelectedFilterTags()
        {
            return ProductFilters.Where(p => p.Enabled).Select(p => p.Name).ToList();
        }

        /// <summary>
        /// Alphabetically sorted tag names, built as a new list on each read.
        /// </summary>
        public IReadOnlyList<string> ProductFilterNames => ProductFilters.Select(p=>p.Name).OrderBy(s=>s).ToList();

        private List<ProductsFilter> _productFilters;
        /// <summary>
        /// One filter per distinct tag found across all cached products, built on first read and
        /// kept until RefreshFilterTags clears it.
        /// </summary>
        public IEnumerable<ProductsFilter> ProductFilters => _productFilters ??
                                                            (_productFilters =
                                                                ProductCache.Default
                                                                    .Products
                                                                    .SelectMany(p => p.TagList)
                                                                    .Distinct()
                                                                    .Select(t=>new ProductsFilter(this,t)).ToList());

        private ObservableCollection<ProductUiContainer> _filteredProducts;

        /// <summary>
        /// Built lazily from the cache and kept until RefreshFilteredProducts discards it; the
        /// result is handed to the base class, which populates the bound collection.
        /// </summary>
        public IEnumerable<ProductUiContainer> FilteredProducts
        {
            get
            {
                if (_filteredProducts == null)
                {
                    _filteredProducts = new ObservableCollection<ProductUiContainer>();
                    foreach (ProductUiContainer productContainer in ProductCache.Default.Products)
                    {
                        // Recomputed for each product; when at least one tag filter is on, a
                        // product must pass them before the search text is checked.
                        List<string> filterTags = GetSelectedFilterTags();

                        if (filterTags.Any() && !productContainer.PassesFilter(filterTags))
                        {
                            continue;
                        }

                        // With no search text, every product that passed the tag filters is
                        // listed.
                        if (!HasSearchString())
                        {
                            _filteredProducts.Add(productContainer);
                            continue;
                        }
                        // Matching is case-insensitive substring search; for example "ab" with
                        // label Either matches a product named "Cable" or with id "AB-10".
                        switch (SearchLabel)
                        {
                            case ProductSearchLabels.ProductName:
                                if (productContainer.ProductName.IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    _filteredProducts.Add(productContainer);
                                }
                                break;
                            case ProductSearchLabels.ProductId:
                                if (productContainer.ProductId.IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    _filteredProducts.Add(productContainer);
                                }
                                break;
                            case ProductSearchLabels.Either:
                                if (productContainer.ProductName.IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) >= 0 ||
                                    productContainer.ProductId.IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    _filteredProducts.Add(productContainer);
                                }
                                break;
                            // A label value outside the three handled ones throws instead of
                            // silently showing nothing.
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    // Tells the base class that a new source collection is ready for population.
                    HasUpdatedCollectionForPopulation = true;
                }

                return GetPopulatingCollection(_filteredProducts);
            }
        }

        /// <summary>
        /// Count value the base class uses when populating the bound list.
        /// </summary>
        protected override int MinimumPopulatingCount => 25;

        /// <summary>
        /// Resets the base class's population state, drops the cached result and notifies the view,
        /// so the next read of FilteredProducts rebuilds it with the current tags and search text.
        /// </summary>
        private void RefreshFilteredProducts()
        {
            ResetPopulatingStatus<ProductUiContainer>(true);
            _filteredProducts = null;
            RaisePropertyChanged(() => FilteredProducts);
        }

        #endregion

        #region SelectedProduct

        private ProductUiContainer _selectedProduct;

        /// <summary>
        /// Besides notifying the dependent properties, a new selection in copy mode updates the
        /// product type index and column configuration to match the selected product.
        /// </summary>
        public ProductUiContainer SelectedProduct
        {
            get { return _selectedProduct; }
            set
            {
                _selectedProduct = value;
                RaisePropertyChanged(() => SelectedProduct);
                RaisePropertyChanged(() => SelectedProductName);
                RaisePropertyChanged(() => HasSelectedProduct);

                if (StartWithExisting)
                {
                    SelectedProductTypeIndex = GetTypeIndexFromExisting();
                    if (_selectedProduct != null && ColumnConfigurations.Contains(_selectedProduct.ColumnConfigurationName))
                    {
                        SelectedColumnConfiguration = _selectedProduct.ColumnConfigurationName;
                    }
                }
            }
        }

        public bool HasSelectedProduct => _selectedProduct != null;

        /// <summary>
        /// Shown as "id: name", or "..." when nothing is selected.
        /// </summary>
        public string SelectedProductName => SelectedProduct != null
            ? SelectedProduct.ProductId + ": " + SelectedProduct.ProductName
            : "...";

        #endregion

        #region Interactions

        /// <summary>
        /// Path changes need the same full reload as any other configuration change.
        /// </summary>
        private void ProductCreationPathsChanged(object sender, EventArgs eventArgs)
        {
            ConfigurationChanged(sender, eventArgs);
        }

        /// <summary>
        /// Order matters: the watcher is moved to the new product directory first, then the cache
        /// is force-rebuilt from that directory, filters are rebuilt from the new cache, and
        /// finally column configurations are re-read.
        /// </summary>
        private void ConfigurationChanged(object sender, EventArgs e)
        {
            SetUpNewProductWatcher();
            GetProducts(true);
            RefreshFilterTags();
            ColumnConfigurationChanged(sender, e);
        }

        /// <summary>
        /// Re-reads the configuration list and reselects the saved name or the first entry; the
        /// setter also writes that choice back to the user settings.
        /// </summary>
        private void ColumnConfigurationChanged(object sender, EventArgs eventArgs)
        {
            ColumnConfigurations = _configFileSource.GetConfig().ColumnConfigurationList;
            SelectedColumnConfiguration = _columnConfigurations.FirstOrDefault(c => c == AppSettings.Default.ColumnConfigurationName) ?? _columnConfigurations.FirstOrDefault();
        }

        public List<string> ColumnConfigurations
        {
            get { return _columnConfigurations; }
            set { Set(() => ColumnConfigurations, ref _columnConfigurations, value); }
        }

        private List<string> _columnConfigurations;

        /// <summary>
        /// Each assignment is also stored in AppSettings.Default, so the choice is remembered as
        /// the preferred column configuration.
        /// </summary>
        public string SelectedColumnConfiguration
        {
            get { return _selectedColumnConfiguration; }
            set
            {
                Set(() => SelectedColumnConfiguration, ref _selectedColumnConfiguration, value);
                AppSettings.Default.ColumnConfigurationName = value;
            }
        }

        private string _selectedColumnConfiguration;

        /// <summary>
        /// Detaches this object's handlers from the previous watcher, then watches the configured
        /// product directory for .wprod files. When the directory does not exist, no handlers are
        /// attached, so file changes go unnoticed until the next configuration change.
        /// </summary>
        private void SetUpNewProductWatcher()
        {
            if (_productFileWatcher != null)
            {
                _productFileWatcher.Created -= OnProductAdded;
                _productFileWatcher.Changed -= OnProductChanged;
                _productFileWatcher.Deleted -= OnProductDeleted;
            }
            string directory = _configFileSource.GetConfig().ProductIdPath;

            if (!Directory.Exists(directory))
            {
                return;
            }

            _productFileWatcher = new FileSystemWatcher(directory)
            {
                Filter = "*.wprod"
            };
            _productFileWatcher.Created += OnProductAdded;
            _productFileWatcher.Changed += OnProductChanged;
            _productFileWatcher.Deleted += OnProductDeleted;
            _productFileWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Runs on the UI thread via the dispatcher; an entry that the cache already holds is
        /// removed before adding, so an updated file replaces its old summary instead of appearing
        /// twice.
        /// </summary>
        private void AddOrReplaceProduct(ProductUiContainer newOrUpdatedProduct)
        {
            if (ProductCache.Default.Contains(newOrUpdatedProduct))
            {
                ProductCache.Default.Remove(newOrUpdatedProduct);
            }

            ProductCache.Default.Add(newOrUpdatedProduct);
            RefreshFilterTags();
        }

        /// <summary>
        /// Runs on the UI thread via the dispatcher; tags are rebuilt because the removed product
        /// may have carried the only use of a tag.
        /// </summary>
        private void RemoveProduct(ProductUiContainer product)
        {
            ProductCache.Default.Remove(product);
            RefreshFilterTags();
        }

        /// <summary>
        /// Drops the tag filters and rebuilds the result list; tags are recreated from the cache on
        /// the next read of ProductFilters.
        /// </summary>
        private void RefreshFilterTags()
        {
            _productFilters = null;
            RaisePropertyChanged(() => ProductFilters);
            RaisePropertyChanged(() => ProductFilterNames);
            RefreshFilteredProducts();
        }

        #region File Watching

        /// <summary>
        /// Watcher events arrive on a worker thread, so the cache change is queued on the
        /// dispatcher. The product id is the file name without extension, for example "P100.wprod"
        /// gives "P100".
        /// </summary>
        private void OnProductDeleted(object sender, FileSystemEventArgs e)
        {
            if (ProductCache.IsCacheLoaded)
            {
                ProductUiContainer product = ProductCache.Default.GetProductContainer(Path.GetFileNameWithoutExtension(e.Name));
                if (product != null)
                {
                    Application.Current.Dispatcher.BeginInvoke((Action<ProductUiContainer>)RemoveProduct, product);
                }
            }
        }

        /// <summary>
        /// Path of the last Changed notification that has not yet led to a reload; cleared when a
        /// file is created or reloaded.
        /// </summary>
        private string _newItemPath;
        /// <summary>
        /// Reloads a file only on the second consecutive Changed notification for the same path:
        /// the first one stores the path, the next one for that path loads the file and clears it,
        /// and a notification for a different path replaces the stored one.
        /// </summary>
        private void OnProductChanged(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Changed && ProductCache.IsCacheLoaded)
            {
                if (_newItemPath == e.FullPath)
                {
                    _newItemPath = "";
                    ProductUiContainer product = ProductUiContainer.Load(e.FullPath);
                    if (product != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke((Action<ProductUiContainer>)AddOrReplaceProduct, product);
                    }
                }
                else
                {
                    _newItemPath = e.FullPath;
                }            
            }
        }

        /// <summary>
        /// A newly created file may still be locked while it is written, so it is loaded through
        /// GetProductWait before being queued on the dispatcher.
        /// </summary>
        private void OnProductAdded(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Created && ProductCache.IsCacheLoaded)
            {
                // Cleared so that the Changed notifications that follow the creation start a new
                // pairing.
                _newItemPath = "";
                ProductUiContainer product = GetProductWait(e.FullPath);

                if (product != null)
                {
                    Application.Current.Dispatcher.BeginInvoke((Action<ProductUiContainer>)AddOrReplaceProduct, product);
                }
            }
        }

        /// <summary>
        /// Waits 100 ms and loads the file; if loading throws, it retries with waits growing by 100
        /// ms (200, 300, … up to 5000 ms), which is 49 retries and at most about 127.5 seconds in
        /// total. Returns the first successful load, or null if all attempts fail.
        /// </summary>
        private static ProductUiContainer GetProductWait(string path)
        {
            const int initialSleep = 100;
            int currentSleep = initialSleep;
            ProductUiContainer product = null;
            try
            {
                Thread.Sleep(currentSleep);
                product = ProductUiContainer.Load(path);
            }
            catch (Exception)
            {
                while (currentSleep < 5000)
                {
                    currentSleep += initialSleep;
                    Thread.Sleep(currentSleep);
                    try
                    {
                        product = ProductUiContainer.Load(path);
                        return product;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            return product;
        }

        #endregion

        #endregion

        #region Interactivity

        /// <summary>
        /// Whether the product creation feature is unlocked, read through on each access.
        /// </summary>
        public bool IsProductCreationUnlocked => Management.IsProductCreationUnlocked;

        /// <summary>
        /// Message shown when product creation is locked, built from the resource text with the
        /// application tag replaced.
        /// </summary>
        public string ProductCreationNotUnlockedMessage => string.Format(Management.ReplaceAppTag(Resources.CommandNotAvailable), Resources.ProductCreation);

        /// <summary>
        /// Product creation needs a valid product path, a valid pattern path and at least one
        /// column configuration.
        /// </summary>
        public bool HasAllRequiredDataForProductCreation
        {
            get
            {
                return _configFileSource.GetConfig().IsProductPathValid() &&
                       _configFileSource.GetConfig().IsPatternPathValid() &&
                       _configFileSource.GetConfig().HasColumnConfigurations;
            }
        }

        public bool CanCreateProducts => IsProductCreationUnlocked && HasAllRequiredDataForProductCreation;

        private bool _hasSelectedTabOnce;

        /// <summary>
        /// The first selection of the tab loads products; later selections only refresh the unlock
        /// and configuration state, which may have changed meanwhile.
        /// </summary>
        public void OnTabSelected()
        {
            if (!_hasSelectedTabOnce)
            {
                _hasSelectedTabOnce = true;
                GetProducts(false);
            }

            RaisePropertyChanged(() => IsProductCreationUnlocked);
            RaisePropertyChanged(() => HasAllRequiredDataForProductCreation);
            RaisePropertyChanged(() => CanCreateProducts);
        }

        /// <summary>
        /// Decides between rebuilding the cache and checking the loaded cache against the
        /// directory. A forced call or a missing cache rebuilds with an informational message; a
        /// cache that fails to load rebuilds with the corrupted-cache message instead. Otherwise a
        /// loaded cache is verified in the background.
        /// </summary>
        private void GetProducts(bool force)
        {
            bool sendRebuildMessage = true;
            bool rebuildCache = force || ProductCache.NoCacheAvailable;
            if (!rebuildCache)
            {
                if (!ProductCache.LoadCacheWithNullOnFailure())
                {
                    sendRebuildMessage = false;
                    rebuildCache = true;
                    UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow, Resources.CacheCorruptedMessage);
                }
            }
            if (rebuildCache)
            {
                if (sendRebuildMessage)
                {
                    UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow,Resources.CacheBuildMessage);
                }
                string[] productFiles = GetProductFiles();
                // Progress runs from 0 to the number of product files, one step per file in
                // BuildCache; the dialog has no cancel button and stays open while the build task
                // runs.
                ProgressWindow window = ProgressDialog.Create(ApplicationContainer.MainWindow,Resources.CreatingProductCache,0,productFiles.Length);
                window.ProgressDialog.ShowCancelButton = false;
                window.ShowDialog(System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    BuildCache(productFiles, window);
                }));
            }
            else if (ProductCache.IsCacheLoaded)
            {
                System.Threading.Tasks.Task.Factory.StartNew(VerifyCacheIntegrity);
            }
        }

        /// <summary>
        /// Runs on a background task: removes cached entries whose file is gone, adds files missing
        /// from the cache, and reloads files whose write time is newer than the cached summary's
        /// time.
        /// </summary>
        private void VerifyCacheIntegrity()
        {
            bool changedCache = false;
            // Removals are collected first and applied after the loop so the cache is not changed
            // while it is being enumerated.
            var notExisting = new List<ProductUiContainer>();
            foreach (ProductUiContainer productContainer in ProductCache.Default.Products)
            {
                if (!File.Exists(ProjectUtilities.GetProductPath(productContainer.ProductId)))
                {
                    changedCache = true;
                    notExisting.Add(productContainer);
                }
            }
            foreach (ProductUiContainer remove in notExisting)
            {
                ProductCache.Default.Remove(remove);
            }

            foreach (string productFile in GetProductFiles())
            {
                ProductUiContainer productUi = ProductCache.Default.GetProductContainer(Path.GetFileNameWithoutExtension(productFile));
                if (productUi == null)
                {
                    ProductUiContainer loaded = ProductUiContainer.Load(productFile);
                    if (loaded != null)
                    {
                        changedCache = true;
                        ProductCache.Default.Add(loaded);
                    }
                }
                else
                {
                    var info = new FileInfo(productFile);
                    // For example, a file written at 10:05 with a summary recorded at 10:00 is
                    // reloaded; equal times keep the cached entry.
                    if (info.LastWriteTime > productUi.LastModifiedTime)
                    {
                        ProductUiContainer reloaded = ProductUiContainer.Load(productFile);
                        if (reloaded != null)
                        {
                            changedCache = true;
                            ProductCache.Default.Replace(productUi, reloaded);
                        }
                    }
                }
            }

            // The list is refreshed only when something actually changed, and through
            // Dispatcher.Invoke because this method runs off the UI thread.
            if (changedCache)
            {
                Application.Current.Dispatcher.Invoke(RefreshFilteredProducts,System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Returns an empty array when the product directory does not exist, so callers simply
        /// process no files.
        /// </summary>
        private string[] GetProductFiles()
        {
            string productIdPath = _configFileSource.GetConfig().ProductIdPath;
            return Directory.Exists(productIdPath)
                ? Directory.GetFiles(productIdPath, "*.wprod")
                : new string[0];
        }

        /// <summary>
        /// Runs on a background task; each file advances the progress bar on the UI thread before
        /// it is loaded, files that fail to load are left out, and the collected summaries become
        /// the new cache.
        /// </summary>
        private static void BuildCache(string[] files, ProgressWindow window)
        {
            var productList = new List<ProductUiContainer>();
            foreach (string file in files)
            {
                // ReSharper disable AccessToModifiedClosure
                Application.Current.Dispatcher.Invoke(() => window.ProgressDialog.ProgressValue++);
                // ReSharper restore AccessToModifiedClosure

                ProductUiContainer productContainer = ProductUiContainer.Load(file);
                if (productContainer != null)
                {
                    productList.Add(productContainer);
                }
            }

            ProductCache.Create(productList);
        }

        private RelayCommand _clearFiltersCommand;

        /// <summary>
        /// Enabled only while at least one tag filter is switched on.
        /// </summary>
        public RelayCommand ClearFiltersCommand => _clearFiltersCommand ??
                                                  (_clearFiltersCommand = new RelayCommand(ClearFilters,
                                                      CanClearFilters));

        private bool CanClearFilters()
        {
            return ProductFilters.Any(filter => filter.Enabled);
        }

        /// <summary>
        /// Switches off every tag filter, then rebuilds the result list once.
        /// </summary>
        private void ClearFilters()
        {
            foreach (ProductsFilter filter in ProductFilters)
            {
                filter.Enabled = false;
            }
            RefreshFilteredProducts();
        }

        /// <summary>
        /// Called when a tag filter is toggled, so the clear command's state and the result list
        /// follow the new filter set.
        /// </summary>
        public void FilterChanged(ProductsFilter filter)
        {
            ClearFiltersCommand.RaiseCanExecuteChanged();
            RefreshFilteredProducts();
        }

        private RelayCommand _editCommand;
        /// <summary>
        /// Enabled only while a product is selected.
        /// </summary>
        public RelayCommand EditCommand => _editCommand ??
                                          (_editCommand = new RelayCommand(EditProduct, HasProductSelected));

        /// <summary>
        /// Loads the selected product's full file for editing. If loading fails, an error is shown
        /// and the product's file and cache entry are deleted; the entered id and name are cleared
        /// afterwards.
        /// </summary>
        private void EditProduct()
        {
            Product product = LoadProduct(SelectedProduct.ProductId);
            if (product == null)
            {
                UniformMessageBox.ShowError(ApplicationContainer.MainWindow, string.Format(Resources.CouldNotLoadProductMessage, SelectedProduct.ProductName));
                DeleteProduct(SelectedProduct);
            }

            SetCurrentProduct(product, Mode.Edit);
            ClearProductFields();
        }

        private bool HasProductSelected()
        {
            return SelectedProduct != null;
        }

        private RelayCommand _createFromSelectedProductCommand;
        public RelayCommand CreateFromSelectedProductCommand => _createFromSelectedProductCommand ??
                                                               (_createFromSelectedProductCommand = new RelayCommand(
                                                                    CreateFromSelectedProduct,
                                                                    CanCreateFromSelectedProduct));

        /// <summary>
        /// Asks for the new name and id and whether to copy patterns and nests; a cancelled dialog
        /// changes nothing.
        /// </summary>
        private void CreateFromSelectedProduct()
        {
            if (!CopyProductDialog.ShowDialog(ProductName, ProductId, SelectedProduct, _configFileSource.GetConfig(),out string productName,out string productId, out bool copyPatternsNests))
            {
                return;
            }

            ProductName = productName;
            ProductId = productId;
            CopyPatternsNests = copyPatternsNests;
            // Switches to copy mode, which also takes product type and column configuration from
            // the selected product before the create command runs with that column configuration.
            StartWithExisting = true;

            RelayCommand<string> createProduct = CreateProductCommand;
            // Creation still only happens when the entered id and name pass validation in
            // CanCreateProduct.
            if (createProduct.CanExecute(_selectedColumnConfiguration))
            {
                createProduct.Execute(_selectedColumnConfiguration);
            }
        }

        private bool CanCreateFromSelectedProduct()
        {
            return _selectedProduct != null;
        }

        private RelayCommand _importProductsCommand;
        public RelayCommand ImportProductsCommand => _importProductsCommand ??
                                                          (_importProductsCommand = new RelayCommand(ImportProducts));

        /// <summary>
        /// Imports products from a CSV file chosen in a dialog that opens on the desktop; the
        /// import stops if the user cancels, the import fails, or the user does not confirm the
        /// list of skipped products.
        /// </summary>
        private void ImportProducts()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.First, false,
                    new Dictionary<string, string[]>
                    {
                        {Resources.CommaSeparatedValues, new[] {".csv"}}
                    }),
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                Title = Resources.Import
            };

            bool? success = dialog.ShowDialog();
            if (success != true)
            {
                return;
            }

            ProductImportResult result = ProductImport.ImportProducts(dialog.FileName,this,_configFileSource.GetConfig());

            if (!result.Success)
            {
                return;
            }

            if (result.SkippedProducts.Any())
            {
                success = new ProductImportResultWindow
                {
                    Owner = ApplicationContainer.MainWindow,
                    DataContext = result
                }.ShowDialog();
                if (success != true)
                {
                    return;
                }
            }

            if (result.Products.Any())
            {
                // The watcher is paused while the imported files are written so its events do not
                // load them again; products are added to the cache directly from their saved
                // files.
                if (_productFileWatcher != null) _productFileWatcher.EnableRaisingEvents = false;
                int count = 0;
                foreach (Product product in result.Products)
                {
                    // A product that fails to save is reported and not counted; the final message
                    // shows only the number actually saved.
                    if (!product.SaveProduct())
                    {
                        UniformMessageBox.ShowWarning(ApplicationContainer.MainWindow,string.Format(Resources.CouldNotImportProduct, product.ProductName));
                        continue;
                    }

                    // Skip the filewatcher, because we want to add the products directly so we won't need to refresh
                    ProductCache.Default.Add(ProductUiContainer.Load(ProjectUtilities.GetProductPath(product.ProductId)));
                    count++;
                }
                if (_productFileWatcher != null) _productFileWatcher.EnableRaisingEvents = true;

                // Tags are rebuilt once after all imports, since imported products may bring new
                // tags.
                RefreshFilterTags();
                UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow,string.Format(Resources.ProductsWereImported,count));
            }
            else
            {
                UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow,Resources.NoProductsWereImported);
            }
        }

        private RelayCommand _deleteCommand;
        public RelayCommand DeleteCommand => _deleteCommand ??
                                            (_deleteCommand = new RelayCommand(DeleteProduct,
                                                HasProductSelected));

        /// <summary>
        /// Deletes only after the user answers Yes to the confirmation.
        /// </summary>
        private void DeleteProduct()
        {
            if (UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow,string.Format(Resources.RemoveProductConfirmation, SelectedProduct.ProductName)) != MessageBoxResult.Yes)
            {
                return;
            }

            DeleteProduct(SelectedProduct);
        }

        /// <summary>
        /// Removes the product file and its cache entry, clears the selection and rebuilds the
        /// list; any exception shows an error naming the product captured before the attempt.
        /// </summary>
        private void DeleteProduct(ProductUiContainer product)
        {
            string error = SelectedProduct.ProductName;
            try
            {
                File.Delete(ProjectUtilities.GetProductPath(product.ProductId));
                ProductCache.Default.Remove(SelectedProduct);
                SelectedProduct = null;
                RefreshFilteredProducts();
            }
            catch
            {
                UniformMessageBox.ShowError(ApplicationContainer.MainWindow, string.Format(Resources.CouldNotRemoveProductMessage, error));
            }
        }

        /// <summary>
        /// Uses empty strings so the ProductId setter receives non-null text to sanitize.
        /// </summary>
        private void ClearProductFields()
        {
            ProductId = "";
            ProductName = "";
        }

        private RelayCommand<string> _createProductCommand;
        /// <summary>
        /// The command parameter is the name of the column configuration for the new product.
        /// </summary>
        public RelayCommand<string> CreateProductCommand => _createProductCommand ?? (
                                                      _createProductCommand = new RelayCommand<string>(
                                                          CreateProduct,
                                                          CanCreateProduct));

        /// <summary>
        /// Validates the id again at execution, then either builds a new product of the selected
        /// type or copies the selected product under the entered id, opens it, and clears the entry
        /// fields.
        /// </summary>
        private void CreateProduct(string columnConfigurationName)
        {
            Config config = _configFileSource.GetConfig();
            if (!ProductUtilities.IsProductIdValid(ProductId, config))
            {
                return;
            }
            if (CreateMode == Mode.CreateNew)
            {
                // Index 1 is NestTypeIndex; any other index gives a pattern-based product.
                ProductType type = _selectedProductTypeIndex == 1 ? ProductType.NestBased : ProductType.PatternBased;
                SetCurrentProduct(new Product(this, ProductId, type, ProductName, columnConfigurationName), Mode.CreateNew);
            }
            else
            {
                // Any mode other than CreateNew copies from the selected product.
                SetCurrentProduct(LoadProduct(ProductId, SelectedProduct.ProductId), Mode.Existing);
            }

            ClearProductFields();
        }

        /// <summary>
        /// Requires column configurations, a non-blank column configuration name, a valid id and a
        /// valid name; copy mode also requires a selected product.
        /// </summary>
        private bool CanCreateProduct(string columnConfigurationName)
        {
            Config config = _configFileSource.GetConfig();

            if (!config.HasColumnConfigurations)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(columnConfigurationName))
            {
                return false;
            }

            if (!ProductUtilities.IsProductIdValid(ProductId, config))
            {
                return false;
            }

            if (!ProductUtilities.IsProductNameValid(ProductName))
            {
                return false;
            }

            // Besides answering, this moves Mode.None to CreateNew, so the first query of the
            // command already puts the object in create-new mode.
            if (CreateMode == Mode.None)
            {
                CreateMode = Mode.CreateNew;
            }

            switch (CreateMode)
            {
                case Mode.CreateNew:
                    return true;
                case Mode.Existing:
                    return HasProductSelected();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Assigns the product before the mode, so the view and ribbon switch first and the
        /// mode-dependent flags are raised afterwards.
        /// </summary>
        public void SetCurrentProduct(Product current, Mode mode)
        {
            CurrentProduct = current;
            CreateMode = mode;
        }

        #endregion

        /// <summary>
        /// Removes the tag from every product that carries it, after the user answers Yes; each
        /// affected product is loaded in full, the tag removed and the file saved.
        /// </summary>
        public void RemoveProductTag(ProductsFilter filter)
        {
            if (UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow,
                    Resources.RemoveProductTagWarning) != MessageBoxResult.Yes)
            {
                return;
            }

            // Paused so that the files saved below are not reloaded through the watcher as well.
            if (_productFileWatcher != null) _productFileWatcher.EnableRaisingEvents = false;

            // Products saved successfully; their cache entries are replaced after the loop so the
            // cache is not changed while being enumerated.
            var replaceList = new List<ProductUiContainer>();

            foreach (ProductUiContainer product in ProductCache.Default.Products)
            {
                if (product.TagList.Contains(filter.Name))
                {
                    Product loadedProduct = LoadProduct(product.ProductId);
                    // A product whose file fails to load, or that has no tag of that name, is
                    // skipped.
                    ProductTag tag = loadedProduct?.Tags.FirstOrDefault(t => t.Name == filter.Name);
                    if (tag != null)
                    {
                        loadedProduct.RemoveProductTag(tag);
                        if (loadedProduct.SaveProduct())
                        {
                            replaceList.Add(product);
                        }
                    }
                }
            }

            foreach (ProductUiContainer productUiContainer in replaceList)
            {
                // The cached summary is replaced with one read from the newly saved file, so its
                // tag list no longer contains the removed tag.
                ProductCache.Default.Replace(productUiContainer, ProductUiContainer.Load
                            (
                                ProjectUtilities.GetProductPath(productUiContainer.ProductId)));
            }

            if (_productFileWatcher != null) _productFileWatcher.EnableRaisingEvents = true;

            // Filters are rebuilt only when at least one product was changed.
            if (replaceList.Any())
            {
                RefreshFilterTags();
            }
        }
    }
}
