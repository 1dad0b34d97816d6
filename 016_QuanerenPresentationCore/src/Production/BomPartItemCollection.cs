/*
 * Builds and presents the parts used by patterns as bill-of-materials rows. BuildFromPatterns
 * clears the collection and walks every entity of every pattern. It looks each non-blank part
 * template id up in LibraryManager.Default's library and skips ids it cannot find. Rows are merged
 * by template UniqueId, so there is one row per template across all patterns. Each-counted parts
 * add one per entity, and length parts add the arc length of continuous entities, converted to the
 * template's length units. GetColumnValues yields eight cells per row in header order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Parts;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.Production
{
    /// <summary>
    /// A collection of <see cref="BomPartItem"/>s.
    /// </summary>
    public class BomPartItemCollection : BomItemCollectionBase<BomPartItem>
    {
        #region Constructors/Destructors

        public BomPartItemCollection(IPresentationSettingsSource settingsSource) : base(settingsSource)
        {
        }

        /// <summary>
        /// A null items sequence makes the foreach throw NullReferenceException.
        /// </summary>
        public BomPartItemCollection(IEnumerable<BomPartItem> items, IPresentationSettingsSource settingsSource) : base(settingsSource)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets an enumerable that represents all columns in the part collection information.
        /// </summary>
        public override IEnumerable<string> ColumnNames
        {
            get
            {
                yield return Resources.BomCategoryPartNumber;
                yield return Resources.BomCategoryDescription;
                yield return Resources.BomCategoryVendor;
                yield return Resources.BomCategoryVendorStockNumber;
                yield return Resources.BomCategoryUnitOfMeasure;
                yield return Resources.BomCategoryQuantity;
                yield return Resources.BomCategoryCost;
                yield return Resources.BomCategoryTotalCost;
            }
        }

        #endregion

        #region Methods

        public override IEnumerable<string> GetColumnValues(int itemIndex)
        {
            // An out-of-range index yields no cells.
            if (itemIndex < 0 || itemIndex >= Count)
            {
                yield break;
            }

            var item = this[itemIndex];

            yield return item.PartTemplate.UniqueId;
            yield return item.PartTemplate.Description;
            yield return item.PartTemplate.Vendor;
            yield return item.PartTemplate.VendorStockNumber;
            // Shows the enum name, such as "Each" or "Length".
            yield return item.PartTemplate.UnitOfMeasure.ToString();
            yield return item.Quantity.ToString("F2");
            yield return item.PartTemplate.Cost.ToString("c");
            yield return item.TotalCost.ToString("c");
        }

        private void BuildFromPattern(Pattern pattern)
        {
            foreach (var entity in pattern.Entities)
            {
                // Entities without a part assignment add no row.
                if (string.IsNullOrWhiteSpace(entity.PartTemplateId))
                {
                    continue;
                }

                // Ids not found in the library are skipped without error.
                var template = LibraryManager.Default.Library.Root.GetPart(entity.PartTemplateId);
                if (template == null)
                {
                    continue;
                }

                // A linear search per entity. Matching by UniqueId makes two entities that use the
                // same template share one row.
                var item = this.FirstOrDefault(i => i.PartTemplate.UniqueId == template.UniqueId);
                if (item == null)
                {
                    // A new row starts at quantity 0 before it is incremented below.
                    item = new BomPartItem(template, SettingsSource);
                    Add(item);
                }

                switch (template.UnitOfMeasure)
                {
                    case PartUnitOfMeasure.Each:
                        // Example: three entities that use the same Each template give a quantity
                        // of 3.
                        item.Quantity++;
                        break;
                    case PartUnitOfMeasure.Length:
                        var continuousEntity = entity as ContinuousEntity;
                        // Entities that are not continuous add nothing, but the row created above
                        // remains at its current quantity.
                        if (continuousEntity != null)
                        {
                            item.Quantity += new LengthConverter(template.LengthUnits).FromNative(continuousEntity.GetArcLength());
                        }
                        break;
                    default:
                        // An unlisted unit of measure throws, leaving the rows added so far in
                        // place.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Clears the collection and fills it with the parts used by the specified patterns.
        /// </summary>
        public void BuildFromPatterns(params Pattern[] patterns)
        {
            // Clearing first stops repeated calls from adding to earlier totals; calling with no
            // patterns leaves the collection empty.
            Clear();

            foreach (var pattern in patterns)
            {
                BuildFromPattern(pattern);
            }
        }

        #endregion
    }
}
