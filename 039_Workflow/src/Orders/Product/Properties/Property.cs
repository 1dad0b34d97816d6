using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;

namespace Workflow.Orders.Product.Properties
{
    /// <summary>
    /// One property of a product in an order. Its default value is the one saved with the product;
    /// the order file can replace it with the value of the property's column.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class Property : ObservableObject, IServiceProvider
    {
        private string _value;
        private string _orderValue;
        private RelayCommand _deleteCommand;

        protected Property(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProperty property)
        {
            TopLevel = topLevel;
            Parent = parent;
            Name = property.Name;
            Column = property.Column;
            ReadFromOrder = property.ReadFromOrder;
            DefaultValue = property.Value?.ToString() ?? string.Empty;
            _value = DefaultValue;
        }

        protected IPropertyTopLevel TopLevel { get; }

        protected IPropertyParent Parent { get; }

        public string Name { get; }

        public string Column { get; }

        public bool ReadFromOrder { get; }

        /// <summary>
        /// The value saved with the product.
        /// </summary>
        public string DefaultValue { get; }

        public string Value
        {
            get => _value;
            set
            {
                if (!Set(() => Value, ref _value, value))
                    return;

                RaisePropertyChanged(() => IsPropertyValid);
                Parent.PropertyValidityChanged();
            }
        }

        public bool IsPropertyValid => IsValid(Value);

        /// <summary>
        /// The values offered for this property: the one read from the order, the default, then any
        /// others the property knows.
        /// </summary>
        public IEnumerable<string> Values => new[] { _orderValue, DefaultValue }
            .Concat(GetAdditionalValues(_orderValue))
            .Where(v => !string.IsNullOrEmpty(v))
            .Distinct();

        public virtual bool IsValueEditable => true;

        public abstract string Nickname { get; }

        public abstract object NicknameImageSource { get; }

        public abstract string PropertyItemName { get; }

        public abstract string ValueCriteria { get; }

        public abstract bool IsValid(string value);

        public abstract WorkflowProperty ToImmutable();

        /// <summary>
        /// The default replaces a value the order does not give only when it is itself valid.
        /// </summary>
        public virtual bool CanUseDefaultValue()
        {
            return !string.IsNullOrEmpty(DefaultValue) && IsValid(DefaultValue);
        }

        /// <summary>
        /// Remembers the value the order gave, once all order values have been read.
        /// </summary>
        public void PropertiesProcessed()
        {
            _orderValue = Value;
            RaisePropertyChanged(() => Values);
            RaisePropertyChanged(() => IsPropertyValid);
        }

        protected virtual IEnumerable<string> GetAdditionalValues(string columnValue)
        {
            return Enumerable.Empty<string>();
        }

        public RelayCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand(() => Parent.DeleteProperty(this)));

        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
