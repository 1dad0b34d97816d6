using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Workflow.Composition;
using Workflow.ProductCreate;
using Workflow.ProductCreate.Properties;

namespace Workflow.Preferences.ColumnAssignment
{
    /// <summary>
    /// Assigns the properties of a product to the columns of its column configuration.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ColumnAssignmentDialog : ObservableObject
    {
        private ColumnAssignmentDialog(Product product, bool onlyIssues)
        {
            Product = product;
            Properties = GetAssignableProperties(product).Where(p => !onlyIssues || HasIssue(p)).ToList();
        }

        public Product Product { get; }

        public IReadOnlyList<Property> Properties { get; }

        /// <summary>
        /// The properties a column can be chosen for: the product's, each material's, and the
        /// pattern properties each material shows once for all its patterns.
        /// </summary>
        private static IEnumerable<Property> GetAssignableProperties(Product product)
        {
            return product.Properties
                .Concat(product.Materials.SelectMany(m => m.Properties))
                .Concat(product.Materials.SelectMany(m => m.PatternProperties));
        }

        /// <summary>
        /// A property that reads from the order needs one of the configuration's columns.
        /// </summary>
        private static bool HasIssue(Property property)
        {
            return property.ReadFromOrder && (string.IsNullOrWhiteSpace(property.Column) || !property.Columns.Contains(property.Column));
        }

        /// <summary>
        /// True when some property of the product, or of any of its patterns, lacks its column.
        /// </summary>
        public static bool CheckForColumnAssignmentIssues(Product product)
        {
            return GetAssignableProperties(product)
                .Concat(product.Materials.SelectMany(m => m.Patterns).SelectMany(p => p.Properties))
                .Any(HasIssue);
        }

        /// <summary>
        /// Shows the properties, or only those with issues; true when the user confirms.
        /// </summary>
        public static bool ShowDialog(Product product, bool onlyIssues)
        {
            var window = new ColumnAssignmentWindow
            {
                DataContext = new ColumnAssignmentDialog(product, onlyIssues),
                Owner = ApplicationContainer.MainWindow
            };

            return window.ShowDialog() == true;
        }
    }
}
