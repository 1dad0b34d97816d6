using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Workflow.ProductCreate.Interfaces;

namespace Workflow.ProductCreate.Properties
{
    /// <summary>
    /// Provides viewmodel functionality for product properties that appear in ProductView window. This operates on ALL restricted patterns for the
    /// material. If ALL patterns do not have the same property value in the same column or value, nor the same
    /// ReadFromOrder value, the combined value is reported as empty (null, or false for ReadFromOrder), as all patterns
    /// must be identical within the same material.
    /// </summary>
    public abstract class MaterialPatternsBaseProperty<T> : Property where T : Property
    {
        /// <summary>
        /// The base receives no column or value and false for ReadFromOrder. The combined values
        /// are always read from the pattern properties instead.
        /// </summary>
        protected MaterialPatternsBaseProperty(IProductMaterial parent, string name) : base(parent, name, null, null, false)
        {
            MaterialParent = parent;
        }

        /// <summary>
        /// Gets a strongly typed material parent
        /// </summary>
        protected IProductMaterial MaterialParent { get; }

        /// <inheritdoc />
        public override string Column
        {
            get
            {
                var properties = GetPatternProperties();
                // Distinct collapses matching columns. For example, "A","A","A" gives one entry
                // and "A". "A","A","B" gives two entries and null. A material with no matching
                // patterns gives zero entries and also null.
                var r = properties.Select(p => p.Column).Distinct().ToList();
                return r.Count == 1 ? r[0] : null;
            }
            set
            {
                // The same column is written to every pattern, so the getter afterwards reports
                // that column, provided at least one pattern exists.
                foreach (var property in GetPatternProperties())
                {
                    property.Column = value;
                }
            }
        }

        /// <inheritdoc />
        public override bool ReadFromOrder
        {
            get
            {
                var properties = GetPatternProperties();
                var r = properties.Select(p => p.ReadFromOrder).Distinct().ToList();
                // This is true only when every pattern reads from order. Mixed values, or no
                // patterns at all, give false.
                return r.Count == 1 && r[0];
            }
            set
            {
                foreach (var property in GetPatternProperties())
                {
                    property.ReadFromOrder = value;
                }
            }
        }

        /// <inheritdoc />
        public override string Value
        {
            get
            {
                var properties = GetPatternProperties();
                // This follows the same rule as Column: one shared value, otherwise null.
                var r = properties.Select(p => p.Value).Distinct().ToList();
                return r.Count == 1 ? r[0] : null;
            }
            set
            {
                foreach (var property in GetPatternProperties())
                {
                    property.Value = value;
                }
            }
        }

        /// <summary>
        /// Raises all properties having to do with for this material based on updated obtained values
        /// via getters. Used after bulk updating multiple patterns at once, and needing to update UI.
        /// </summary>
        public virtual void RaisePropertiesChanged()
        {
            // The cache is cleared before the events are raised, so the getters that listeners
            // call rebuild the list from the material.
            _patternPropertiesCache = null; // Any time we raise the properties changed event, need to invalidate cache.
            RaisePropertyChanged(() => Column);
            RaisePropertyChanged(() => Value);
            RaisePropertyChanged(() => ReadFromOrder);
        }

        private IReadOnlyCollection<T> _patternPropertiesCache;

        /// <summary>
        /// Gets all material property objects that match the exact class type of this property for all non-restricted patterns of the material.
        /// </summary>
        /// <returns>Enumerable of property objects.</returns>
        protected virtual IEnumerable<T> GetPatternProperties()
        {
            // The list is built once and reused. Patterns added or removed afterwards are not seen
            // until RaisePropertiesChanged clears the cache.
            return _patternPropertiesCache ?? (_patternPropertiesCache = MaterialParent.GetPatternProperties<T>().ToList());
        }
    }
}
