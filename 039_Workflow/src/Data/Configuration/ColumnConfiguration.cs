/*
 * Holds a named list of column items, each tagged with a ColumnType, and answers lookups over that
 * list by type. The static AtomicElement fields link each private field, by its nameof name, to a
 * versioned XML element with a reader and a builder. The column list is read and written through
 * ColumnItemXmlReader.BuildList and ColumnItemXmlBuilder.BuildList. The query methods filter the
 * list again on each call and keep its order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Properties;

namespace Workflow.Data.Configuration
{
    [Obfuscation(Exclude = true)]
    public class ColumnConfiguration
    {
        /// <summary>
        /// nameof ties the element to the private field, so renaming the field keeps the
        /// serialization mapping in step.
        /// </summary>
        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(
            nameof(_name),
            "",
            new AtomicVersion<string>(1, ColumnConfigurationXmlConstants.V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> IsDefaultElement = new AtomicElement<bool>(
            nameof(_isDefault),
            false,
            new AtomicVersion<bool>(1, ColumnConfigurationXmlConstants.V0001.IsDefault, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<List<ColumnItem>> ColumnItemsElement = new AtomicElement<List<ColumnItem>>(
            nameof(_columnItems),
            new List<ColumnItem>(),
            new AtomicVersion<List<ColumnItem>>(1, ColumnConfigurationXmlConstants.V0001.ColumnItems, ColumnItemXmlReader.BuildList, ColumnItemXmlBuilder.BuildList));


        private readonly string _name;
        private readonly bool _isDefault;
        private readonly List<ColumnItem> _columnItems;

        public ColumnConfiguration()
        {
            _name = "";
            _isDefault = false;
            _columnItems = new List<ColumnItem>();
        }

        public ColumnConfiguration(string name, bool isDefault, IEnumerable<ColumnItem> columnItems)
        {
            _name = name;
            _isDefault = isDefault;
            // The incoming sequence is copied into a new list, so later changes to the caller's
            // collection do not reach this object; a null sequence makes the List constructor
            // throw.
            _columnItems = new List<ColumnItem>(columnItems);
        }

        public string Name => _name;
        public bool IsDefault => _isDefault;
        public IEnumerable<ColumnItem> ColumnItems => _columnItems;

        public string GetProductIdColumn()
        {
            // Find returns the first match, so if several items are ProductIdColumn only the first
            // one's name is used; with no match the result is "".
            ColumnItem productIdItem = _columnItems.Find(c => c.ColumnGroup == ColumnType.ProductIdColumn);
            return productIdItem == null ? "" : productIdItem.ColumnName;
        }

        public List<string> GetRequiredColumnList()
        {
            // Collects the product id column together with the required property columns, in list
            // order; for example, items [Id, Quantity, Bin] give the names of Id and Quantity.
            return _columnItems.Where(column => column.ColumnGroup == ColumnType.ProductIdColumn || column.ColumnGroup == ColumnType.RequiredProductPropertyColumn).Select(column => column.ColumnName).ToList();
        }

        public List<string> GetColumnListByType(ColumnType type)
        {
            return _columnItems.Where(column => column.ColumnGroup == type).Select(column => column.ColumnName).ToList();
        }
    }
}
