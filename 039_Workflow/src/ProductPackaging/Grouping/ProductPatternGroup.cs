/*
 * Holds one material tree's laid-out patterns and their bounds, and reads the app-wide group
 * column setting to give each group a sort key and a projection label. The order key reuses the
 * label except for Default and Quantity. The setting is read on every call, so changing it changes
 * the key and label of groups that already exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Workflow.Orders;

namespace Workflow.ProductPackaging.Grouping
{
    /// <summary>
    /// The laid-out patterns of one material tree in a packaged file. The selected group column
    /// decides how groups are ordered and what their projection label shows.
    /// </summary>
    public class ProductPatternGroup
    {
        public ProductPatternGroup(MaterialTree materialTree, IReadOnlyList<Pattern> patterns, RectangularBounds bounds)
        {
            MaterialTree = materialTree;
            Patterns = patterns;
            Bounds = bounds;
        }

        public MaterialTree MaterialTree { get; }
        public IReadOnlyList<Pattern> Patterns { get; }
        public RectangularBounds Bounds { get; }

        /// <summary>
        /// Default grouping keeps the trees in the order they came.
        /// </summary>
        public string GetGroupOrderKey()
        {
            switch (AppSettings.Default.SelectedGroupColumnType)
            {
                case GroupColumnType.Default:
                    return string.Empty;
                case GroupColumnType.Quantity:
                    // Padding to ten digits makes string order match numeric order: 7 becomes
                    // "0000000007" and sorts before 12 as "0000000012".
                    return MaterialTree.Quantity.ToString("D10", CultureInfo.InvariantCulture);
                default:
                    // BinId, OrderId and ProductId sort by the text of their label.
                    return GetGroupProjectionLabel();
            }
        }

        public string GetGroupName()
        {
            return MaterialTree.ProductName;
        }

        public string GetGroupProjectionLabel()
        {
            switch (AppSettings.Default.SelectedGroupColumnType)
            {
                case GroupColumnType.Default:
                case GroupColumnType.ProductId:
                    return MaterialTree.ProductId;
                case GroupColumnType.BinId:
                    // A tree with no bin gets an empty label, and so an empty order key.
                    return MaterialTree.Bin ?? string.Empty;
                case GroupColumnType.OrderId:
                    return MaterialTree.OrderId;
                case GroupColumnType.Quantity:
                    return MaterialTree.Quantity.ToString(CultureInfo.CurrentCulture);
                default:
                    // Reached only for a setting value that none of the cases above names.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
