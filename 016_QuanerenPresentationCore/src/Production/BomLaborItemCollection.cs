/*
 * Presents labor items as a two-column string table of department and hours. Headers and cells
 * come from iterators in matching order. An index outside the collection yields no cells, and
 * hours are shown with two decimals, so 7.5 becomes "7.50".
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.Production
{
    /// <summary>
    /// A collection of <see cref="BomLaborItem"/>s.
    /// </summary>
    public class BomLaborItemCollection : BomItemCollectionBase<BomLaborItem>
    {
        #region Constructors/Destructors

        public BomLaborItemCollection(IPresentationSettingsSource settingsSource) : base(settingsSource)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets an enumerable that represents all columns in the labor collection information.
        /// </summary>
        public override IEnumerable<string> ColumnNames
        {
            get
            {
                yield return Resources.BomCategoryDepartment;
                yield return Resources.BomCategoryHours;
            }
        }

        #endregion

        #region Methods

        public override IEnumerable<string> GetColumnValues(int itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= Count)
            {
                yield break;
            }

            var item = this[itemIndex];

            // Department is yielded as it is, so an unset department gives a null cell.
            yield return item.Department;
            yield return item.Hours.ToString("F2");
        }

        #endregion
    }
}
