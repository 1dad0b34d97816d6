using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Base of the contexts that edit several items at once.
    /// </summary>
    public abstract class MultiItemContext : ObservableObject
    {
        private bool _hasChanges;

        /// <summary>
        /// Whether an edit was written to the items since the last consolidation.
        /// </summary>
        public bool HasChanges
        {
            get => _hasChanges;
            set
            {
                if (Set(() => HasChanges, ref _hasChanges, value))
                {
                    HasChangesChanged?.Invoke(this, value);
                }
            }
        }

        public event EventHandler<bool> HasChangesChanged;
    }

    /// <summary>
    /// Edits several items of one type at once: each property shows the value the items share and
    /// each edit is written to every item. Filters narrow down which of the items are edited.
    /// </summary>
    public abstract class MultiItemContext<T> : MultiItemContext
    {
        private readonly List<IMultiItemFilter<T>> _filters = new List<IMultiItemFilter<T>>();
        private IReadOnlyList<T> _allItems;
        private IReadOnlyList<T> _items;
        private bool _isLastAggregateMixed;

        protected MultiItemContext(IReadOnlyList<T> items)
        {
            _allItems = items ?? new List<T>();
            _items = _allItems;
        }

        /// <summary>
        /// The items that pass every enabled filter.
        /// </summary>
        public IReadOnlyList<T> Items => _items;

        public int ItemCount => _items.Count;

        protected void AddFilters(IEnumerable<IMultiItemFilter<T>> filters)
        {
            foreach (var filter in filters)
            {
                _filters.Add(filter);
                filter.FilterChanged += Filter_FilterChanged;
            }

            ApplyFilters();
        }

        private void Filter_FilterChanged(object sender, EventArgs e)
        {
            FilterAndRaiseProperties();
        }

        private void ApplyFilters()
        {
            _items = _allItems.Where(i => _filters.All(f => f.PassesFilter(i))).ToList().AsReadOnly();
        }

        protected virtual void FilterAndRaiseProperties()
        {
            ApplyFilters();
            RaisePropertyChanged();
        }

        /// <summary>
        /// Takes the given items in place of the current ones (or keeps the current ones), filters
        /// them again and refreshes every property.
        /// </summary>
        public virtual void ConsolidateItems(IReadOnlyList<T> items = null)
        {
            if (items != null)
            {
                _allItems = items;
            }

            FilterAndRaiseProperties();
        }

        public override void Cleanup()
        {
            foreach (var filter in _filters)
            {
                filter.FilterChanged -= Filter_FilterChanged;
            }

            base.Cleanup();
        }

        /// <summary>
        /// The value all items share; notSameValue when they differ, emptyValue without items.
        /// Values are compared with isSame, or by equality without it.
        /// </summary>
        protected TProperty GetAggregatedProperty<TProperty>(Func<T, TProperty> getter, TProperty notSameValue = default,
            TProperty emptyValue = default, Func<TProperty, TProperty, bool> isSame = null)
        {
            _isLastAggregateMixed = true;

            if (_items.Count == 0)
            {
                return emptyValue;
            }

            var first = getter(_items[0]);
            var comparer = isSame ?? ((a, b) => EqualityComparer<TProperty>.Default.Equals(a, b));

            if (_items.Skip(1).Any(i => !comparer(first, getter(i))))
            {
                return notSameValue;
            }

            _isLastAggregateMixed = false;
            return first;
        }

        /// <summary>
        /// The text of a value just aggregated by <see cref="GetAggregatedProperty{TProperty}"/>;
        /// empty when the items did not share one.
        /// </summary>
        protected string GetAggregatedString<TValue>(TValue value, string format = null, IFormatProvider provider = null)
            where TValue : IFormattable
        {
            return _isLastAggregateMixed ? string.Empty : value.ToString(format, provider);
        }

        protected IEnumerable<TProperty> GetProperties<TProperty>(Func<T, TProperty> getter)
        {
            return _items.Select(getter).ToList();
        }

        /// <summary>
        /// Writes the value to the property of every item.
        /// </summary>
        protected void SetMultipleProperties<TProperty>(Expression<Func<T, TProperty>> property, TProperty value)
        {
            if (!(property.Body is MemberExpression member) || !(member.Member is PropertyInfo propertyInfo))
            {
                throw new ArgumentException("The expression must name a property of the item.", nameof(property));
            }

            foreach (var item in _items)
            {
                propertyInfo.SetValue(item, value);
            }

            HasChanges = true;
            RaisePropertyChanged();
        }

        /// <summary>
        /// Runs the action for every item, then refreshes every property when asked to.
        /// </summary>
        protected void DoForEach(Action<T> action, bool isRaisingProperties = false)
        {
            foreach (var item in _items)
            {
                action(item);
            }

            if (isRaisingProperties)
            {
                RaisePropertyChanged();
            }
        }
    }
}
