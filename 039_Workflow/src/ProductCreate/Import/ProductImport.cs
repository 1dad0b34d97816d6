/*
 * Imports products in bulk from a CSV table in which each row names a product id, name, type,
 * column configuration, order id and quantity column names, and a project file. Each row is
 * validated in a fixed order. The first failing check records one SkippedProductReason with the
 * row's line number and moves on, so good rows still import. A valid row becomes a Product whose
 * project file is opened to pull in its patterns or nests, plus optional rotation columns for
 * pattern products. An unparsable file or any exception shows an error box and returns
 * ProductImportResult.Failed, discarding rows already built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Quaneren.Conversion.Csv;
using Quaneren.Conversion.Table;
using Quaneren.Presentation.Core;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Data.Product;
using Workflow.ProductCreate.Properties;
using Workflow.Properties;
using Workflow.Utilities;

namespace Workflow.ProductCreate.Import
{
    using Resources = global::Workflow.Properties.Resources;

    public static class ProductImport
    {
        /// <summary>
        /// These header strings are the keys that every per-row GetColumnValue lookup uses;
        /// renaming one changes the accepted file layout.
        /// </summary>
        public const string ProductIdColumnHeader = "ProductID";
        public const string ProductNameColumnHeader = "ProductName";
        public const string ColumnConfigNameColumnHeader = "ConfigName";
        public const string ProductTypeColumnHeader = "Type";
        public const string OrderIdColumnNameColumnHeader = "OrderIDColumnName";
        public const string QuantityColumnNameColumnHeader = "QuantityColumnName";
        public const string FileNameColumnHeader = "FilePath";
        public const string RotationConstraintColumnNameColumnHeader = "RotationConstraintColumnName";
        public const string InitialCopyRotationColumnNameColumnHeader = "InitialCopyRotationColumnName";

        /// <summary>
        /// The two rotation headers are not in this list; their per-row values are optional and are
        /// read separately inside the loop.
        /// </summary>
        public static readonly string[] RequiredColumnHeaders =
        {
            ProductIdColumnHeader, ProductNameColumnHeader, ColumnConfigNameColumnHeader,
            OrderIdColumnNameColumnHeader, QuantityColumnNameColumnHeader, ProductTypeColumnHeader,
            FileNameColumnHeader
        };

        /// <summary>
        /// Compared by the string switch in GetProductType, which is exact and case-sensitive, so
        /// "nest" or "Pattern " is rejected.
        /// </summary>
        private const string ProductTypePattern = "Pattern";
        private const string ProductTypeNest = "Nest";

        public static ProductImportResult ImportProducts(string fileName, Interfaces.IProducts productParent, Config config)
        {
            var products = new List<Product>();
            var skippedProducts = new List<SkippedProductReason>();

            try
            {
                // A null table means the file could not be parsed at all; problems with single
                // rows are reported through skippedProducts instead.
                TableData data = CsvReader.Read(fileName, RequiredColumnHeaders, RequiredColumnHeaders);
                if (data == null)
                {
                    UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.ErrorParsingImportFileMessage);
                    return ProductImportResult.Failed;
                }

                for (var i = 0; i < data.EntryCount; i++)
                {
                    string id, name, columnConfigName, orderId, quantity, typeEntry, filePath;
                    // The && chain stops at the first missing cell, so a row with several empty
                    // cells gets only one reason, checked in the order id, name, config, order id
                    // column, quantity column, type, file path.
                    if (GetColumnValue(data, ProductIdColumnHeader, i, skippedProducts, LineErrorType.NoProductIdEntry, out id) &&
                        GetColumnValue(data, ProductNameColumnHeader, i, skippedProducts, LineErrorType.NoProductNameEntry, out name) &&
                        GetColumnValue(data, ColumnConfigNameColumnHeader, i, skippedProducts, LineErrorType.NoColumnConfigNameEntry, out columnConfigName) &&
                        GetColumnValue(data, OrderIdColumnNameColumnHeader, i, skippedProducts, LineErrorType.NoOrderIdColumnNameEntry, out orderId) &&
                        GetColumnValue(data, QuantityColumnNameColumnHeader, i, skippedProducts, LineErrorType.NoQuantityColumnNameEntry, out quantity) &&
                        GetColumnValue(data, ProductTypeColumnHeader, i, skippedProducts, LineErrorType.NoProductTypeEntry, out typeEntry) &&
                        GetColumnValue(data, FileNameColumnHeader, i, skippedProducts, LineErrorType.NoFileNameEntry, out filePath))
                    {
                        // Each failed check below records one reason and continues with the next
                        // row; the id check also takes the configuration into account.
                        if (!ProductUtilities.IsProductIdValid(id, config))
                        {
                            skippedProducts.Add(new SkippedProductReason(data.GetLineNumber(i), LineErrorType.InvalidProductId));
                            continue;
                        }
                        
                        if (!ProductUtilities.IsProductNameValid(name))
                        {
                            skippedProducts.Add(new SkippedProductReason(data.GetLineNumber(i), LineErrorType.InvalidProductName));
                            continue;
                        }

                        ProductType type;
                        // An unrecognised type such as "nest" is skipped as InvalidProductType
                        // rather than falling back to a default type.
                        if (!GetProductType(typeEntry, out type))
                        {
                            skippedProducts.Add(new SkippedProductReason(data.GetLineNumber(i), LineErrorType.InvalidProductType));
                            continue;
                        }

                        // The row's ConfigName must be one of the configured column
                        // configurations, since it is looked up by that name further down.
                        if (!config.ColumnConfigurationList.Contains(columnConfigName))
                        {
                            skippedProducts.Add(new SkippedProductReason(data.GetLineNumber(i), LineErrorType.ColumnConfigNotFound));
                            continue;
                        }

                        // The file path is taken relative to the configured pattern folder, e.g.
                        // PatternPath "Patterns" and "a\b.prj" give "Patterns\a\b.prj"; under
                        // Path.Combine an absolute file path replaces the folder.
                        filePath = Path.Combine(config.PatternPath, filePath);
                        if (!File.Exists(filePath))
                        {
                            skippedProducts.Add(new SkippedProductReason(data.GetLineNumber(i), LineErrorType.ProjectFileNotFound));
                            continue;
                        }

                        ColumnConfiguration columnConfig = config.GetColumnConfiguration(columnConfigName);
                        // Both the order id and quantity column names must be listed as required
                        // product property columns in this configuration, or the row is skipped.
                        List<string> requiredProductProps = columnConfig.GetColumnListByType(ColumnType.RequiredProductPropertyColumn);
                        if (!requiredProductProps.Contains(orderId))
                        {
                            skippedProducts.Add(new SkippedProductReason(data.GetLineNumber(i), LineErrorType.OrderIdColumnNotFound));
                            continue;
                        }

                        if (!requiredProductProps.Contains(quantity))
                        {
                            skippedProducts.Add(new SkippedProductReason(data.GetLineNumber(i), LineErrorType.QuantityColumnNotFound));
                            continue;
                        }

                        bool hasRotationConstraintCol, hasInitialCopyRotationCol;
                        string rotationConstraintCol, initialCopyRotationCol;
                        // These two cells are optional: a missing value is no skip reason, the
                        // flag just stays false and the matching rotation step is left out.
                        hasRotationConstraintCol = data.GetColumnValue(RotationConstraintColumnNameColumnHeader, i, out rotationConstraintCol);
                        hasInitialCopyRotationCol = data.GetColumnValue(InitialCopyRotationColumnNameColumnHeader, i, out initialCopyRotationCol);

                        var product = new Product(productParent, id, type, name, columnConfigName);

                        // Set explicit column headers.
                        product.Properties.First(p => p is ProductOrderIdProperty).Column = orderId;
                        // First throws if the new product has no such property, and the catch
                        // below would then fail the whole import; the order id line above works
                        // the same way.
                        product.Properties.First(p => p is ProductQuantityProperty).Column = quantity;

                        // Open the project to get patterns and nest data.
                        var uiFile = new UiFile(product, filePath);
                        // OpenProject has to run before Project, Patterns and Nests are read from
                        // uiFile below.
                        uiFile.OpenProject();

                        product.SelectedMaterial.AddFiles(new[] { uiFile });

                        // Pattern-based products take the file's patterns plus template
                        // properties, nest-based ones take its nests, and any other type gets the
                        // file only.
                        switch (type)
                        {
                            case ProductType.PatternBased:
                                product.SelectedMaterial.AddPatterns(filePath, uiFile.Project, uiFile.Patterns.Select(p => p.Pattern));

                                // Add in the "templates" type properties that otherwise would be added in at the normal "choose pattern" step.
                                product.AddTemplatesProperties(filePath);

                                // Add in the rotation constraint and initial copy rotation columns if they are supplied and if the rotational params are found in the config.
                                List<string> rotationalParams = columnConfig.GetColumnListByType(ColumnType.PatternRotationalParameterColumn);
                                // A rotation column is used only if it is one of the
                                // configuration's rotational parameter columns; otherwise it is
                                // ignored without a skip reason. When used, it is set on every
                                // pattern of the selected material.
                                if (hasRotationConstraintCol && rotationalParams.Contains(rotationConstraintCol))
                                {
                                    foreach (MaterialPattern pattern in product.SelectedMaterial.Patterns)
                                    {
                                        pattern.AddRotationConstraintProperty();
                                        pattern.Properties.First(p => p is PatternRotationProperty).Column = rotationConstraintCol;
                                    }
                                }
                                if (hasInitialCopyRotationCol && rotationalParams.Contains(initialCopyRotationCol))
                                {
                                    foreach (MaterialPattern pattern in product.SelectedMaterial.Patterns)
                                    {
                                        pattern.AddInitialCopyRotationProperty();
                                        pattern.Properties.First(p => p is PatternInitialRotation).Column = initialCopyRotationCol;
                                    }
                                }
                                break;
                            case ProductType.NestBased:
                                product.SelectedMaterial.AddNests(filePath, uiFile.Project, uiFile.Nests.Select(p => p.Nest));
                                break;
                        }

                        products.Add(product);
                    }
                }
                
                // Lines the reader could not read are added last; ProductImportResult sorts all
                // reasons by line number anyway.
                skippedProducts.AddRange(data.UnreadLines.Select(l => new SkippedProductReason(l, LineErrorType.LineNotRead)));
                return new ProductImportResult(true, products, skippedProducts);
            }
            catch
            {
                // Any exception, including one from opening a project, abandons the whole import
                // and drops the products built so far.
                UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.ErrorParsingImportFileMessage);
                return ProductImportResult.Failed;
            }
        }

        /// <summary>
        /// Maps the type cell to ProductType. The default branch still assigns PatternBased because
        /// the out parameter must be set, but it returns false so the caller skips the row.
        /// </summary>
        private static bool GetProductType(string entry, out ProductType type)
        {
            switch (entry)
            {
                case ProductTypePattern:
                    type = ProductType.PatternBased;
                    return true;
                case ProductTypeNest:
                    type = ProductType.NestBased;
                    return true;
                default:
                    type = ProductType.PatternBased;
                    return false;
            }
        }

        /// <summary>
        /// Wraps TableData.GetColumnValue so that a missing cell also records a skip reason with
        /// that row's line number. The lookup's own success flag is returned and drives the
        /// &amp;&amp; chain in ImportProducts.
        /// </summary>
        private static bool GetColumnValue(TableData data, string columnHeader, int entryIndex, ICollection<SkippedProductReason> skippedProducts, LineErrorType errorType, out string entryValue)
        {
            var success = data.GetColumnValue(columnHeader, entryIndex, out entryValue);
            if (!success)
            {
                skippedProducts.Add(new SkippedProductReason(data.GetLineNumber(entryIndex), errorType));
            }
            return success;
        }
    }
}
