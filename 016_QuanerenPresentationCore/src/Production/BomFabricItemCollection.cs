/*
 * Presents fabric bill-of-materials items as a table of strings. ColumnNames yields seven headers,
 * and GetColumnValues yields seven cells for one item in the same order: id, name, pattern, unit,
 * quantity, unit cost and total cost. Both are iterators, so their work runs only when the result
 * is enumerated. An index outside 0..Count-1 yields an empty sequence instead of throwing. The
 * material unit is turned into a resource string, and any unit not listed throws
 * ArgumentOutOfRangeException when that cell is reached.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.Production
{
    /// <summary>
    /// A collection of <see cref="BomFabricItem"/>s.
    /// </summary>
    public class BomFabricItemCollection : BomItemCollectionBase<BomFabricItem>
    {
        #region Constructors/Destructors

        public BomFabricItemCollection(IPresentationSettingsSource settingsSource) : base(settingsSource)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets an enumerable that represents all columns in the fabric collection information.
        /// </summary>
        public override IEnumerable<string> ColumnNames
        {
            get
            {
                // The order here must match the cell order in GetColumnValues.
                yield return Resources.BomCategoryUniqueId;
                yield return Resources.BomCategoryName;
                yield return Resources.BomCategoryPattern;
                yield return Resources.BomCategoryUnit;
                yield return Resources.BomCategoryQuantity;
                yield return Resources.BomCategoryCost;
                yield return Resources.BomCategoryTotalCost;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps the four listed material units to display strings; any other value throws.
        /// </summary>
        private static string GetUnitString(MaterialUnit unit)
        {
            switch (unit)
            {
                case MaterialUnit.LinearYards:
                    return Resources.BomUnitStringYards;
                case MaterialUnit.SquareYards:
                    return Resources.BomUnitStringSquareYards;
                case MaterialUnit.LinearMeters:
                    return Resources.BomUnitStringMeters;
                case MaterialUnit.SquareMeters:
                    return Resources.BomUnitStringSquareMeters;
                default:
                    throw new ArgumentOutOfRangeException("unit", unit, null);
            }
        }

        public override IEnumerable<string> GetColumnValues(int itemIndex)
        {
            // Out-of-range indexes, including any index on an empty collection, end the sequence
            // with no cells.
            if (itemIndex < 0 || itemIndex >= Count)
            {
                yield break;
            }

            var item = this[itemIndex];
            var template = item.MaterialTemplate;

            yield return template.MaterialId;
            yield return template.FriendlyName;
            yield return item.Pattern;
            yield return GetUnitString(template.Unit);
            // "F2" gives two decimals, so 3.456 becomes "3.46"; the "c" format below uses the
            // current culture's currency.
            yield return item.Quantity.ToString("F2");
            yield return template.Cost.ToString("c");
            yield return item.TotalCost.ToString("c");
        }

        #endregion
    }
}
