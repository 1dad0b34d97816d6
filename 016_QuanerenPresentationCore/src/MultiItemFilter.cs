/*
 * Filters the items of a multi-item context by one property. The constructor compiles the property
 * expression into a getter. PassesFilter reads the property from an item and passes it, together
 * with the filter value, to the subclass's IsExact, IsGreaterThan or IsLessThan, as ComparisonMode
 * chooses. Changing IsEnabled, ComparisonMode or Value raises FilterChanged so that a listener can
 * filter its items again.
 */
using System;
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Lets through the items whose property compares to the filter value as the comparison mode
    /// says; while disabled every item passes.
    /// </summary>
    public abstract class MultiItemFilter<TItem, TValue> : ObservableObject, IMultiItemFilter<TItem>
    {
        private readonly Func<TItem, TValue> _getter;
        private bool _isEnabled;
        private ComparisonMode _comparisonMode = ComparisonMode.Exact;

        /// <summary>
        /// Subclasses may write this field directly, but doing so raises neither a property change
        /// nor FilterChanged.
        /// </summary>
        protected TValue _value;

        protected MultiItemFilter(Expression<Func<TItem, TValue>> propertyExpression, IPresentationSettingsSource settingsSource)
        {
            // The expression is compiled once here, so PassesFilter only calls a delegate for each
            // item.
            _getter = propertyExpression.Compile();
            SettingsSource = settingsSource;
        }

        public IPresentationSettingsSource SettingsSource { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // FilterChanged fires only when Set reports a real change; assigning the current
                // value raises nothing.
                if (Set(() => IsEnabled, ref _isEnabled, value))
                {
                    FilterChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ComparisonMode ComparisonMode
        {
            get => _comparisonMode;
            set
            {
                if (Set(() => ComparisonMode, ref _comparisonMode, value))
                {
                    FilterChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public TValue Value
        {
            get => _value;
            set
            {
                if (Set(() => Value, ref _value, value))
                {
                    FilterChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler FilterChanged;

        protected abstract bool IsExact(TValue value, TValue filterValue);

        protected abstract bool IsGreaterThan(TValue value, TValue filterValue);

        protected abstract bool IsLessThan(TValue value, TValue filterValue);

        public bool PassesFilter(TItem item)
        {
            // A disabled filter passes every item without reading its property.
            if (!IsEnabled)
            {
                return true;
            }

            var value = _getter(item);

            switch (ComparisonMode)
            {
                case ComparisonMode.GreaterThan:
                    return IsGreaterThan(value, _value);
                case ComparisonMode.LessThan:
                    return IsLessThan(value, _value);
                // Exact, and any ComparisonMode value other than the two above, falls through to
                // IsExact.
                default:
                    return IsExact(value, _value);
            }
        }
    }
}
