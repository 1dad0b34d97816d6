/*
 * Turns an order file into a bindable view model of products and later into material trees ready
 * for processing. The static OpenOrder reads a CSV or Excel table and chooses a column
 * configuration, either by header overlap or by the known product ids it finds. It then builds one
 * ProductOrder per row, merging row values into any stored product definition. Removing a product,
 * a change in product validity and removal of the whole order are all reported back to the owning
 * IOrders. ProcessOrder then snapshots the products and handles them in parallel, copying product
 * data into each material's patterns or nests and collecting a MaterialTree per result. Reads of
 * project files that more than one material uses go through a single lock shared by every order.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Conversion.Csv;
using Quaneren.Conversion.Excel;
using Quaneren.Conversion.Table;
using Quaneren.Core.Mathematics;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Orders.Interfaces;
using Workflow.Orders.Issues;
using Workflow.Orders.Product;
using Workflow.Orders.Product.Properties;
using Workflow.Orders.Views;
using Workflow.Resources;
using Workflow.Utilities;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate;
using Workflow.ProductCreate.Caching;

namespace Workflow.Orders {
    [System.Reflection.Obfuscation(Exclude = true)] //Do not obfuscate! Accessed by Xaml!
    public class Order : ObservableObject, IOrder {
        /// <summary>
        /// Fraction of the order's column headers that a column configuration must contain to be
        /// accepted without an exact match; for example, 5 of 8 headers gives 0.625, which passes.
        /// </summary>
        private const double MinimumMatchingSetPercentage = .5;
        /// <summary>
        /// Static, so it serialises file reads across every Order instance, not just within one
        /// order's parallel loop.
        /// </summary>
        private static readonly object _fileAccessLock = new object();
        private static readonly object _processedProductsLock = new object();
        private readonly IOrders _parent;
        /// <summary>
        /// Per-instance guard for MaterialTrees, which the parallel loop in ProcessOrder appends
        /// to.
        /// </summary>
        private readonly object _materialTreesLock = new object();
        /// <summary>
        /// Immutable snapshots of ProductOrders taken by ProcessOrder; null until that method has
        /// run.
        /// </summary>
        private List<WorkflowProduct> _workflowProducts;
        public ObservableCollection<ProductOrder> ProductOrders { get; } = new ObservableCollection<ProductOrder>();
        private ProductOrder _selectedProduct;
        private RelayCommand _removeCommand;
        private RelayCommand _refreshOrderCommand;

        private Order(IOrders orders, string orderPath) {
            _parent = orders;
            OrderPath = orderPath;
        }

        /// <summary>
        /// Each product is cleaned up before the base cleanup runs.
        /// </summary>
        public override void Cleanup() {
            foreach (var product in ProductOrders) {
                product.Cleanup();
            }

            base.Cleanup();
        }

        /// <summary>
        /// Path to the order
        /// </summary>
        public string OrderPath { get; }

        /// <summary>
        /// The File name of the order
        /// </summary>
        public string FileName => Path.GetFileNameWithoutExtension(OrderPath);

        /// <summary>
        /// Which product is selected from the order
        /// </summary>
        public ProductOrder SelectedProduct {
            get => _selectedProduct;
            // A non-null value is always passed to Set, while a null is only applied when
            // something is currently selected.
            set {
                if (value != null) {
                    Set(()=> SelectedProduct, ref _selectedProduct, value);
                } else {
                    if (_selectedProduct != null) {
                        Set(()=> SelectedProduct, ref _selectedProduct, null);
                    }
                }
            }
        }

        /// <summary>
        /// Filled by ProcessOrder: one tree per pattern-based material, or one per project file for
        /// nest-based materials.
        /// </summary>
        public List<MaterialTree> MaterialTrees { get; private set; }

        /// <summary>
        /// Returns if the order is valid
        /// </summary>
        public bool IsOrderValid => ProductOrders.All(p => p.IsProductValid);

        /// <summary>
        /// Command for removing an order from the view
        /// </summary>
        public RelayCommand RemoveCommand => _removeCommand = _removeCommand ?? new RelayCommand(Remove);

        /// <summary>
        /// Asks the user to confirm first; any answer other than Yes leaves the order in place.
        /// </summary>
        private void Remove() {
            var result = UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow, Workflow.Properties.Resources.RemoveOrderConfirmation);
            if (result != MessageBoxResult.Yes) {
                return;
            }

            _parent.RemoveOrder(this);
        }

        /// <summary>
        /// Command for refreshing the order
        /// </summary>
        public RelayCommand RefreshOrderCommand => _refreshOrderCommand = _refreshOrderCommand ?? new RelayCommand(RefreshOrder);

        private void RefreshOrder() {
            _parent.RefreshOrder(this);
        }

        /// <summary>
        /// Remove a product from the view
        /// </summary>
        /// <param name="product"> The product to remove </param>
        public void RemoveProduct(ProductOrder product) {
            // Captured before the removal, because afterwards the product is no longer in the
            // collection to compare against.
            var productRemoved_WasSelected = product == SelectedProduct;
            ProductOrders.Remove(product);
            product.Cleanup();

            // Selection moves to the first remaining product, or is cleared when none are left.
            if (productRemoved_WasSelected) {
                if (ProductOrders.Any()) {
                    SelectedProduct = ProductOrders[0];
                } else {
                    SelectedProduct = null;
                }
            }

            // The order validity is recomputed because the removed product may have been the only
            // invalid one. An order left with no products removes itself from its parent.
            RaisePropertyChanged(()=> ProductOrders);
            ProductValidityChanged();
            if (ProductOrders.Count == 0) {
                _parent.RemoveOrder(this);
            }
        }

        /// <summary>
        /// Method called when the validity of any product changes
        /// </summary>
        public void ProductValidityChanged() {
            // Notifies the bound view and then the parent, so that it can re-evaluate all orders.
            RaisePropertyChanged(()=> IsOrderValid);
            _parent.OrderValidityChanged();
        }

        /// <summary>
        /// Release the processed materials and patterns for garbage collection
        /// </summary>
        public void ClearProcessedProducts() {
            // Relies on ProcessOrder having created both lists.
            _workflowProducts.Clear();
            MaterialTrees.Clear();
        }

        /// <summary>
        /// Callback passed to Logger.LogException that appends this order's path and validity to
        /// the exception report.
        /// </summary>
        private void InjectProcessingExceptionDetails(StreamWriter writer, object arg) {
            writer.WriteLine(@" Order Path:");
            writer.WriteLine("\t" + OrderPath);
            writer.WriteLine(@" Valid:");
            writer.WriteLine($"\t{IsOrderValid}");
        }

        /// <summary>
        /// Picks a column configuration in three stages: the default when only one exists, then
        /// header overlap, then the most frequent known product id in the table. Returns null when
        /// no stage succeeds, so that the caller can ask the user instead.
        /// </summary>
        private static ColumnConfiguration DetermineColumnConfigurationFromOrderFile(TableData data,
            Workflow.Data.Configuration.Config config) {
            if (config.ColumnConfigurations.Count == 1) {
                return config.DefaultColumnConfiguration;
            }

            //Look for the column match
            var columns = new Dictionary<ColumnConfiguration, double>();
            // For each configuration, counts how many of the order's headers it names. A
            // configuration that names every header is returned at once, while the others record
            // their matched fraction.
            foreach (var columnConfiguration in config.ColumnConfigurations) {
                var configurationColumnList = columnConfiguration.ColumnItems.Select(i => i.ColumnName).ToList();
                var matchingColumns = 0;
                foreach (var header in data.ColumnHeaderList) {
                    if (configurationColumnList.Contains(header)) {
                        matchingColumns++;
                    }
                }

                if (matchingColumns == data.ColumnHeaderList.Count) {
                    return columnConfiguration;
                }

                columns.Add(columnConfiguration, (double) matchingColumns / (double) data.ColumnHeaderList.Count);
            }

            {
                // Takes the configuration with the highest matched fraction and accepts it when
                // that fraction reaches the threshold.
                var bestMatch = columns.OrderByDescending(p => p.Value).First();
                if (bestMatch.Value >= MinimumMatchingSetPercentage) {
                    return bestMatch.Key;
                }
            }

            //We didn't find a column match. Look for a product id match.
            {
                // Scans every cell in every row and counts each value that is a product id known
                // to ProductCache.Default.
                var productMatch = new Dictionary<string, int>();
                for (var i = 0; i < data.EntryCount; i++) {
                    foreach (var header in data.ColumnHeaderList) {
                        if (!data.GetColumnValue(header, i, out var columnValue) ||
                            !ProductCache.Default.Contains(columnValue)) {
                            continue;
                        }

                        if (!productMatch.ContainsKey(columnValue)) {
                            productMatch.Add(columnValue, 1);
                        } else {
                            productMatch[columnValue]++;
                        }
                    }
                }

                if (productMatch.Count == 0) {
                    return null;
                }

                // The most frequent product id decides the configuration, through the column
                // configuration name stored on its product container.
                var productId = productMatch.OrderByDescending(p => p.Value).First().Key;
                var container = ProductCache.Default.GetProductContainer(productId);
                var columnConfigurationMatch = config.GetColumnConfiguration(container.ColumnConfigurationName);
                if (columnConfigurationMatch == null) {
                    return null;
                }

                // Even the configuration found through the product id is rejected when its header
                // overlap stayed below the threshold.
                if (columns[columnConfigurationMatch] < MinimumMatchingSetPercentage) {
                    return null;
                }

                return columnConfigurationMatch;
            }
        }
        
        /// <summary>
        /// Chooses a reader from the extension returned by FileUtilities.GetLcExtension. Any
        /// extension other than .csv, .xlsx or .xls throws ArgumentOutOfRangeException.
        /// </summary>
        private static TableData LoadOrder(string fileName) {
            var extension = FileUtilities.GetLcExtension(fileName);
            switch (extension) {
                case ".csv":
                    return CsvReader.Read(fileName, new string[0], new string[0]);
                case ".xlsx":
                    return ExcelReader.ReadExcelFile(fileName);
                case ".xls":
                    return ExcelReader.ReadLegacyExcelFile(fileName);
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileName));
            }
        }

        /// <summary>
        /// Open and order file
        /// </summary>
        /// <param name="orders"> A reference to the Orders viewgroup </param>
        /// <param name="orderPath"> The order path to open </param>
        /// <param name="config"> The current config </param>
        /// <param name="columnConfiguration"> Get the column configuration </param>
        /// <returns> The open result </returns>
        public static OpenOrderResult OpenOrder(IOrders orders, string orderPath, Config config, out ColumnConfiguration columnConfiguration) {
            // The out parameter is set to null first, so that every early return leaves it
            // defined.
            columnConfiguration = null;
            var tableProducts = LoadOrder(orderPath);
            if (tableProducts == null) {
                return new OpenOrderResult(false, null);
            }

            // When automatic detection fails, the user picks a configuration. Closing that dialog
            // without a choice yields a result whose flag is true and whose order is null.
            columnConfiguration = DetermineColumnConfigurationFromOrderFile(tableProducts, config);
            if (columnConfiguration == null) {
                columnConfiguration = ColumnConfigurationDialog.ShowDialog(orderPath, config);
                if (columnConfiguration == null) {
                    return new OpenOrderResult(true, null);
                }
            }

            // Verify all required columns can be loaded
            var requiredColumns = columnConfiguration.GetRequiredColumnList().ToArray();
            var productIdColumn = columnConfiguration.GetProductIdColumn();
            // A table that lacks any required column produces no order.
            if (!requiredColumns.All(h => tableProducts.ColumnHeaderList.Contains(h))) {
                return new OpenOrderResult(false, null);
            }

            //Remove any bad lines
            var removeRows = new List<int>();
            // Rows where the product id column cannot be read are dropped, so that every remaining
            // row has a product id.
            for (var i = 0; i < tableProducts.EntryCount; i++) {
                if (!tableProducts.GetColumnValue(productIdColumn, i, out _)) {
                    removeRows.Add(i);
                }
            }

            if (removeRows.Any()) {
                tableProducts = tableProducts.RemoveLines(removeRows);
            }

            //Load the order
            var order = new Order(orders, orderPath);
            // A row whose id has no stored product becomes a ProductOrder built from the id alone.
            // Otherwise the stored product is loaded and values from the row override its
            // properties.
            for (var i = 0; i < tableProducts.EntryCount; i++) {
                tableProducts.GetColumnValue(productIdColumn, i, out var productId);
                var existingProduct = WorkflowProduct.Load(
                    ProjectUtilities.GetProductPath(productId));

                if (existingProduct == null) {
                    order.ProductOrders.Add(new ProductOrder(order, tableProducts, i, productId));
                    continue;
                }

                var productOrder = new ProductOrder(order, tableProducts, i, existingProduct);
                // At product level, only properties marked ReadFromOrder that have a readable cell
                // are overwritten; nothing falls back to a default here.
                foreach (var property in productOrder.Properties) {
                    if (!property.ReadFromOrder){
                        continue;
                    }

                    if (tableProducts.GetColumnValue(property.Column, i, out var columnValue)){
                        property.Value = columnValue;
                    }
                }

                // Material and pattern properties take the row value when they can, and otherwise
                // their default where CanUseDefaultValue allows.
                foreach (var material in productOrder.Materials) {
                    foreach (var property in material.Properties) {
                        if (property.ReadFromOrder && tableProducts.GetColumnValue(property.Column, i, out var columnValue)) {
                            property.Value = columnValue;
                        } else if (property.CanUseDefaultValue()) {
                            property.Value = property.DefaultValue;
                        }
                    }

                    foreach (var property in material.Files.SelectMany(f => f.Patterns.SelectMany(p => p.Properties))) {
                        if (property.ReadFromOrder && tableProducts.GetColumnValue(property.Column, i, out var columnValue)) {
                            property.Value = columnValue;
                        } else if (property.CanUseDefaultValue()) {
                            property.Value = property.DefaultValue;
                        }
                    }
                }

                // Called only after every property of the row has been set.
                productOrder.PropertiesProcessed();
                order.ProductOrders.Add(productOrder);
            }

            // The first product is selected so that the view opens with content.
            if (order.ProductOrders.Any()) {
                order.SelectedProduct = order.ProductOrders[0];
            }

            return new OpenOrderResult(false, order);
        }

        /// <summary>
        /// Snapshots each ProductOrder into an immutable WorkflowProduct and processes them in
        /// parallel, up to one task per processor. Cancellation goes through the token of
        /// orderProcessing.
        /// </summary>
        public void ProcessOrder(IOrderProcessing orderProcessing, ToolCollection toolCollection) {
            _workflowProducts = new List<WorkflowProduct>();
            foreach (var p in ProductOrders) {
                _workflowProducts.Add(p.ToImmutable());
            }

            MaterialTrees = new List<MaterialTree>();
            var token = orderProcessing.CancellationTokenSource.Token;
            var options = new ParallelOptions {
                CancellationToken = token,
                MaxDegreeOfParallelism = Environment.ProcessorCount,
                TaskScheduler = TaskScheduler.Current
            };

            try {
                //We only need to lock if the project files are actually used by more than one material
                var sharedProjectFileMap = _workflowProducts.SelectMany(p => p.Materials).SelectMany(m => m.Files).Select(f => f.RelativePath).GroupBy(p=>p).ToDictionary(p=>p.Key, p=>p.Count() > 1);
                Parallel.ForEach(_workflowProducts, options, p => {
                    foreach (var material in p.Materials) {
                        // Set when any file of this material is shared. It is passed on so that
                        // template generation for the material also takes the file lock.
                        var needsLock = false;
                        foreach (var projectFile in material.Files) {
                            if (sharedProjectFileMap[projectFile.RelativePath]) {
                                needsLock = true;
                                lock (_fileAccessLock) {
                                    CheckProjectVisibility(projectFile);
                                }
                            } else {
                                CheckProjectVisibility(projectFile);
                            }

                            // A file with no loaded project is reported as a FileMissingIssue, and
                            // the material is still processed.
                            void CheckProjectVisibility(WorkflowProjectFile file) {
                                if (file.Project == null) {
                                    orderProcessing.ProcessingIssues.Add(new FileMissingIssue(p.ProductId, file.RelativePath));
                                }
                            }
                        }

                        // Checked after each material's files, so that cancellation stops the
                        // remaining materials of this product.
                        if (token.IsCancellationRequested) {
                            return;
                        }

                        // Order matters: product data must be copied into the material and its
                        // patterns before ApplyProperties reads the pattern properties, and trees
                        // are built from the result.
                        PumpInfoToPatterns(p, material);
                        ApplyProperties(orderProcessing, material, toolCollection, needsLock);
                        GenerateMaterialTrees(material);
                    }

                    // Incremented from several threads at once, so the increment is serialised.
                    lock (_processedProductsLock) {
                        orderProcessing.ProcessedProducts++;
                    }
                });
            } catch (OperationCanceledException) {
                //Do nothing
            } catch (Exception ex) {
                // Each inner exception of an AggregateException is logged separately with this
                // order's details before the original exception is rethrown.
                if (ex is AggregateException aggregateException) {
                    foreach (var exception in aggregateException.InnerExceptions) {
                        Logger.LogException(Logger.GetInnerMostException(exception), null, InjectProcessingExceptionDetails);
                    }
                } else {
                    Logger.LogException(Logger.GetInnerMostException(ex), null, InjectProcessingExceptionDetails);
                }

                throw;
            }
        }

        /// <summary>
        /// Copies product id, name and type into the material and prepends each product property to
        /// the material's list. It then prepends every material property to each pattern's list.
        /// Inserting at index 0 reverses the order: product properties [Q, O] leave the material
        /// list starting O, Q.
        /// </summary>
        private static void PumpInfoToPatterns(WorkflowProduct product, WorkflowMaterial material) {
            material.ProductId = product.ProductId;
            material.ProductName = product.ProductName;
            material.ProductType = product.ProductType;

            foreach (var mp in product.Properties) {
                material.Properties.Insert(0, mp);

                // Quantity, order id and bin are also stored in their own fields on the material
                // for use by later steps.
                switch (mp) {
                    case WorkflowProductQuantity productQuantity:
                        material.Quantity = productQuantity.Multiplier;
                        break;
                    case WorkflowProductOrderId orderId:
                        material.OrderId = orderId.Value.ToString();
                        break;
                    case WorkflowProductBin bin:
                        material.Bin = bin.Value.ToString();
                        break;
                }
            }

            foreach (var pattern in material.Patterns) {
                foreach (var property in material.Properties) {
                    pattern.Properties.Insert(0, property);
                }
            }
        }

        /// <summary>
        /// Runs the template engine on the file's full path with the collected variable values and
        /// a tool map built from the file's tool references. This happens under the shared file
        /// lock when lockFileAccess is set.
        /// </summary>
        private static List<Pattern> GeneratePatternFromTemplateVariables(WorkflowProjectFile workflowProjectFile,
            Dictionary<string, string> newBasicData, ToolCollection toolCollection, bool lockFileAccess) {
            var toolMap = new ToolMap(workflowProjectFile.ToolReferenceMap, toolCollection);
            var filePath = Workflow.Utilities.Utilities.CreateCompletePatternPath(workflowProjectFile.RelativePath);

            List<Pattern> Generate() {
                return global::Templates.Engine.TemplatesEngine.GenerateNewPatterns(filePath, newBasicData, toolCollection, toolMap, AppSettings.Default.DefaultPlotterLength);
            }

            if (lockFileAccess) {
                lock (_fileAccessLock) {
                    return Generate();
                }
            }
            
            return Generate();
        }

        /// <summary>
        /// Returns a copy of the pattern's entities in which text, barcode and font entities have
        /// their tags replaced, while every other entity is kept as it is.
        /// </summary>
        private static EntityCollection ReplaceTextEntities(WorkflowProjectFile workflowProjectFile, Pattern pattern, Dictionary<string, string> replacementMap) {
            // Resolves the fixed tags to the current date or time, the pattern name (or an
            // empty-name label), the file name or the full pattern path. Any other input is
            // returned unchanged.
            string GetReplacementText(string tag) {
                switch (tag) {
                    case "[DATE]":
                        return DateTime.Now.ToShortDateString();
                    case "[TIME]":
                        return DateTime.Now.ToShortTimeString();
                    case "[PNAME]":
                        return string.IsNullOrWhiteSpace(pattern.Name)
                            ? Quaneren.Presentation.Core.Properties.Resources.EmptyNameLabel
                            : pattern.Name;
                    case "[SFNAME]":
                        return workflowProjectFile.FileName;
                    case "[LFNAME]":
                        return Workflow.Utilities.Utilities.CreateCompletePatternPath(
                            workflowProjectFile.RelativePath);
                }

                return tag;
            }

            // Keys found in TextReplacementValues are replaced literally by their resolved value.
            // Any other key is wrapped in brackets and replaced by its mapped value, so {"Color":
            // "Red"} turns "[Color]" into "Red".
            string ReplaceTags(string text) {
                foreach (var r in replacementMap) {
                    text = Workflow.Resources.Constants.TextReplacementValues.Contains(r.Key)
                        ? text.Replace(r.Key, GetReplacementText(r.Key))
                        : text.Replace($"[{r.Key}]", GetReplacementText(r.Value));
                }
                return text;
            }

            var newEntities = new List<Entity>();
            foreach (var e in pattern.Entities) {
                switch (e) {
                    case TextEntity text:
                        newEntities.Add(text.With(null, null, null, null, ReplaceTags(text.Text)));
                        break;
                    case BarcodeEntity barcode:
                        newEntities.Add(barcode.With(null, null, null, null, ReplaceTags(barcode.Text)));
                        break;
                    case FontEntity font:
                        newEntities.Add(font.WithText(ReplaceTags(font.Text)));
                        break;
                    default:
                        newEntities.Add(e);
                        break;
                }
            }

            return new EntityCollection(newEntities);
        }

        /// <summary>
        /// Works in two passes. Template-engine output is generated per project file first, and
        /// then every pattern container is rebuilt with its properties, replacement text,
        /// constraints and extended properties.
        /// </summary>
        private static void ApplyPropertiesToPatterns(IOrderProcessing orderProcessing, WorkflowMaterial material, ToolCollection toolCollection, bool lockFileAccess) {
            var newPatterns = new Dictionary<WorkflowPattern, Pattern>();

            //Generate the patterns that use the template engine first
            foreach (var project in material.Files) {
                var templateReplacements = new Dictionary<string, string>();
                //Patterns sharing a common file share the basic values. 
                foreach (var variable in project.Patterns.SelectMany(p => p.Properties).OfType<WorkflowProductTemplatesVariable>()) {
                    if (!templateReplacements.ContainsKey(variable.Name)) {
                        templateReplacements.Add(variable.Name, variable.Value.ToString());
                    }
                }

                if (templateReplacements.Any()) {
                    foreach (var newPattern in GeneratePatternFromTemplateVariables(project, templateReplacements, toolCollection, lockFileAccess)) {
                        // Generated patterns are matched to their source containers by
                        // PersistentId, and patterns with no matching container are dropped.
                        var sourcePattern = project.Patterns.FirstOrDefault(p => p.PatternId == newPattern.PersistentId);
                        if (sourcePattern != null) {
                            newPatterns.Add(sourcePattern, newPattern);
                        }
                    }
                }
            }

            //Apply the properties
            foreach (var patternContainer in material.Patterns) {
                // A container without a loaded pattern is reported as a PatternMissingIssue and
                // left unchanged.
                if (patternContainer.Pattern == null) {
                    orderProcessing.ProcessingIssues.Add(new PatternMissingIssue(material.ProductId, patternContainer.SourceFile, material.Name, patternContainer.Name, patternContainer.PatternId));
                    continue;
                }

                var pattern = patternContainer.Pattern;
                var newExtendedProperties = new List<ExtendedPatternProperty>{
                    new ProductIdProperty(material.ProductId),
                    new Quaneren.Core.ExtendedProperties.ProductQuantityProperty(material.Quantity),
                    new OrderIdProperty(material.OrderId),
                };

                // A bin property is attached only when the material has a non-blank bin.
                if (!string.IsNullOrWhiteSpace(material.Bin)){
                    newExtendedProperties.Add(new BinProperty(material.Bin));
                }

                //Copy setup
                var initialRotationType = "";
                // Start from the pattern's own constraints; the property loop below overrides
                // them. Because it runs in list order, a later property of the same kind replaces
                // an earlier one.
                var repeat = 1;
                var rotationStep = (double) patternContainer.Pattern.Constraints.Rotation.Step;
                var initialRotation = patternContainer.Pattern.Constraints.InitialCopyRotation.Rotation;

                //Text Replacements
                var replacementMap = new Dictionary<string, string>();
                foreach (var mp in patternContainer.Properties) {
                    switch (mp) {
                        case WorkflowProductQuantity quantity:
                            repeat = quantity.Multiplier;
                            break;
                        case WorkflowMaterialIdProperty materialId:
                            initialRotationType = materialId.Value.ToString();
                            break;
                        case WorkflowPatternRotationProperty rotationProperty:
                            rotationStep = Utilities.PatternConstraints.GetRotationConstraintStep(rotationProperty.Value.ToString());
                            break;
                        case WorkflowPatternInitialRotation initial:
                            initialRotation = AppSettings.Default.AngleConverter.ToNative(initial.Rotation);
                            break;
                        case WorkflowTextReplacementProperty replacementProperty:
                            var replace = replacementProperty.Value.ToString();
                            if (replacementProperty.ReadFromOrder) {
                                // Properties read from the order are keyed by their column name,
                                // and the others by their custom tag. Both forms are then matched
                                // as bracketed tags by ReplaceTags.
                                replacementMap[replacementProperty.Column] = replace;
                            } else {
                                replacementMap[replacementProperty.CustomReplacementTag] = replace;
                            }
                            break;
                    }
                }

                //Get the pattern
                if (!newPatterns.TryGetValue(patternContainer, out var sourcePattern)) {
                    sourcePattern = patternContainer.Pattern;
                }

                // Text replacement uses the project file that holds this container.
                var newEntities =
                    ReplaceTextEntities(material.Files.First(f => f.Patterns.Contains(patternContainer)),
                    sourcePattern, replacementMap);
                
                //Apply them
                var constrainedPattern =
                    // ReSharper disable once RedundantNameQualifier
                    Utilities.PatternConstraints.SetPatternConstraints(sourcePattern, 
                        rotationStep, 
                        initialRotationType,
                        repeat, 
                        initialRotation);
                // The rebuilt pattern takes its entities and extended properties from the steps
                // above, but keeps the location and rotation of the pattern before processing.
                patternContainer.Pattern = constrainedPattern.With(null, newEntities, null, null, null, null,
                    new ExtendedPropertyCollection(newExtendedProperties), pattern.Location, pattern.Rotation);
            }
        }
        /// <summary>
        /// Gives every loaded nest a material built from the material's MaterialTemplate and
        /// reports a NestMissingIssue for each nest that is not loaded.
        /// </summary>
        private static void ApplyPropertiesToNest(IOrderProcessing orderProcessing, WorkflowMaterial material) {
            foreach (var project in material.Files) {
                foreach (var nest in project.Nests) {
                    if (nest.Nest == null) {
                        orderProcessing.ProcessingIssues.Add(new NestMissingIssue(material.ProductId, project.RelativePath, material.Name, nest.Name, nest.NestId));
                        continue;
                    }
                    
                    nest.Nest = nest.Nest.With(nest.Nest.Material.WithTemplate(material.MaterialTemplate), null, nest.Name);
                }
            }
        }

        /// <summary>
        /// Dispatches on product type; any type other than pattern-based or nest-based throws.
        /// </summary>
        private static void ApplyProperties(IOrderProcessing orderProcessing, WorkflowMaterial material, ToolCollection toolCollection, bool lockFileAccess) {
            switch (material.ProductType) {
                case ProductType.PatternBased:
                    ApplyPropertiesToPatterns(orderProcessing, material, toolCollection, lockFileAccess);
                    break;
                case ProductType.NestBased:
                    ApplyPropertiesToNest(orderProcessing, material);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void GenerateMaterialTrees(WorkflowMaterial material) {
            // Materials without files, or whose first file has no project, produce no tree.
            if (!material.Files.Any() || material.Files[0].Project == null) {
                return;
            }

            // The lock is required because several parallel tasks add to the same list.
            lock (_materialTreesLock) {
                if (material.ProductType == ProductType.PatternBased) {
                    MaterialTrees.Add(new MaterialTree(material));
                    return;
                }

                if (material.ProductType == ProductType.NestBased) {
                    foreach (var project in material.Files) {
                        MaterialTrees.Add(new MaterialTree(material, project));
                    }
                }
            }
        }
    }
}
