/*
 * Defines the editable property objects attached to products and patterns. The abstract Property
 * keeps a name, a column mapping, a value and a read-from-order flag. It limits column choices to
 * the parent's column configuration for the subclass's ColumnType and notifies the parent of every
 * real change. Subclasses supply the column type, nickname, icon name, whether removal is allowed,
 * and ToImmutable, which turns the editable state into the matching WorkflowProperty. Template
 * variables can be removed from a product; material id and quantity properties refuse removal.
 */
using Quaneren.Core;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Workflow.Data.Configuration;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;
using Workflow.Properties;
using Workflow.Utilities;

namespace Workflow.ProductCreate.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class TemplatesStringVariableProperty : TemplatesVariableProperty
    {
        /// <summary>
        /// Built from a column configuration entry: the column name serves as both name and column,
        /// the value starts empty and ReadFromOrder starts true.
        /// </summary>
        public TemplatesStringVariableProperty(ColumnItem columnItem, IPropertyParent parent)
            : base(parent, columnItem.ColumnName, columnItem.ColumnName, "", true) { }

        /// <summary>
        /// Rebuilt from a stored template variable, keeping its name, column, value text and
        /// read-from-order flag.
        /// </summary>
        public TemplatesStringVariableProperty(WorkflowProductTemplatesVariable wfTemplatesVariable, IPropertyParent parent) 
            : base(parent, wfTemplatesVariable.Name, wfTemplatesVariable.Column, wfTemplatesVariable.Value.ToString(), wfTemplatesVariable.ReadFromOrder) { }

        public override WorkflowProperty ToImmutable()
        {
            // Saved with the String variable type; the Length subclass below differs only in that
            // type, its default value "0" and its labels.
            return new WorkflowProductTemplatesVariable(Name, Value, WorkflowTemplatesVariableType.String, Column, ReadFromOrder);
        }

        public override ColumnType ColumnType => ColumnType.TemplatesStringVariableColumn;
        public override string Nickname => Resources.TemplatesTextVariable;
    }

    [Obfuscation(Exclude = true)]
    public class TemplatesLengthVariableProperty : TemplatesVariableProperty
    {
        public TemplatesLengthVariableProperty(ColumnItem columnItem, IPropertyParent parent)
            : base(parent, columnItem.ColumnName, columnItem.ColumnName, "0", true) { }

        public TemplatesLengthVariableProperty(WorkflowProductTemplatesVariable wfTemplatesVariable, IPropertyParent parent)
            : base(parent, wfTemplatesVariable.Name, wfTemplatesVariable.Column, wfTemplatesVariable.Value.ToString(), wfTemplatesVariable.ReadFromOrder) { }

        public override WorkflowProperty ToImmutable()
        {
            return new WorkflowProductTemplatesVariable(Name, Value, WorkflowTemplatesVariableType.Length, Column, ReadFromOrder);
        }

        public override ColumnType ColumnType => ColumnType.TemplatesLengthVariableColumn;
        public override string Nickname => Resources.TemplatesLengthVariable;
    }

    [Obfuscation(Exclude = true)]
    public abstract class TemplatesVariableProperty : Property
    {
        protected TemplatesVariableProperty(IPropertyParent parent, string name, string column, string value, bool readFromOrder = false) 
            : base(parent, name, column, value, readFromOrder) { }

        /// <summary>
        /// Sealed, so template variable subclasses cannot change the shared icon name.
        /// </summary>
        public sealed override string ImageName => "TemplatesVariable";

        public override bool CanRemove => true;

        /// <summary>
        /// Removes itself only when the parent is a product; under any other parent nothing
        /// happens.
        /// </summary>
        protected override void Remove()
        {
            (Parent as IProduct)?.RemoveProperty(this);
        }
    }

    public class MaterialProperty : Property
    {
        public MaterialProperty(WorkflowMaterialIdProperty property, IPropertyParent parent)
            : base(parent, property.Name, property.Column, property.Value.ToString(), property.ReadFromOrder) { }
        public override WorkflowProperty ToImmutable()
        {
            // Only Value and Column are passed on; the name and read-from-order flag are not part
            // of the result.
            return new WorkflowMaterialIdProperty(Value, Column);
        }

        public override ColumnType ColumnType => ColumnType.MaterialIdColumn;
        public override string Nickname => Resources.MaterialId;
        public override string ImageName => "MaterialID";
        protected override void Remove()
        {
            // Pairs with CanRemove being false; calling it throws InvalidOperationException.
            throw new InvalidOperationException("Material Id property cannot be removed.");
        }
        public override bool CanRemove => false;
    }

    [Obfuscation(Exclude = true)]
    public class ProductQuantityProperty : Property
    {
        public ProductQuantityProperty(WorkflowProductQuantity property, IPropertyParent parent) 
            : base(parent, property.Name, property.Column, property.Value.ToString(), property.ReadFromOrder) { }

        public override WorkflowProperty ToImmutable()
        {
            // Value must hold an integer string such as "12"; otherwise int.Parse throws
            // FormatException.
            return new WorkflowProductQuantity(
                int.Parse(Value), 
                Column
            );
        }

        public override bool ReadFromOrder
        {
            get => _readFromOrder;
            set
            {
                _readFromOrder = true; 
                RaisePropertyChanged(() => ReadFromOrder);
            }
        }

        public override ColumnType ColumnType => ColumnType.RequiredProductPropertyColumn;
        public override string Nickname => Resources.Quantity;
        public override string ImageName => "RequiredProperty";

        protected override void Remove()
        {
            throw new InvalidOperationException("Quantity property cannot be removed.");
        }
        public override bool CanRemove => false;
    }

    /// <summary>
    /// Represents a single property of a given product.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class Property : ObservableObject, IContextWithBindImage
    {
        private string _column;
        protected bool _readFromOrder;
        protected string _value;
        public abstract WorkflowProperty ToImmutable();

        protected Property(IPropertyParent parent, string name, string column, string value, bool readFromOrder)
        {
            Parent = parent;
            Name = name;

            _column = column;
            _value = value;
            _readFromOrder = readFromOrder;

            // If the configuration offers exactly one column of this type, that column is forced
            // in, e.g. a single quantity column "Qty" replaces a stored empty column. The field is
            // written directly, so the parent is not notified. This calls the abstract ColumnType
            // from the base constructor, so overrides must not rely on subclass fields.
            if (Columns.Count == 1 && _column != Columns[0])
            {
                _column = Columns[0];
            }
        }

        protected IPropertyParent Parent { get; }
        public string Name { get; set; }

        public virtual string Column
        {
            get => _column;
            set
            {
                // An equal value is ignored, so re-setting the same column neither marks changes
                // nor notifies the parent. Otherwise the parent first hears that changes were
                // made, then gets an Updated event for this property; ReadFromOrder and Value
                // follow the same order.
                if (_column != value)
                {
                    Set(() => Column, ref _column, value);
                    Parent.OnChangesMade();
                    Parent.OnPropertyChanged(this, PropertyChangedType.Updated);
                }
            }
        }

        /// <summary>
        /// Recomputed on every read; a parent without a column configuration gives an empty list,
        /// and then the constructor's single-column rule does not apply.
        /// </summary>
        public List<string> Columns => Parent.GetColumnConfiguration()?.GetColumnListByType(ColumnType) ?? new List<string>();

        public virtual bool ReadFromOrder
        {
            get => _readFromOrder;
            set
            {
                if (_readFromOrder != value)
                {
                    Set(() => ReadFromOrder, ref _readFromOrder, value);
                    Parent.OnChangesMade();
                    Parent.OnPropertyChanged(this, PropertyChangedType.Updated);
                }
            }
        }

        public virtual string Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    Set(() => Value, ref _value, value);
                    Parent.OnChangesMade();
                    Parent.OnPropertyChanged(this, PropertyChangedType.Updated);
                }
            }
        }

        public abstract ColumnType ColumnType { get; }
        public abstract string Nickname { get; }
        public virtual bool IncludeInImmutable => true;
        public int ImageWidth => 16;
        public int ImageHeight => 16;
        public abstract string ImageName { get; }

        /// <summary>
        /// A mapped column that the new configuration lacks is cleared through the Column setter,
        /// so the parent is notified; blank columns are left as they are. Columns is then
        /// re-announced so bindings reload the list.
        /// </summary>
        public void ColumnConfigurationChanged()
        {
            if (!string.IsNullOrWhiteSpace(Column) && !Columns.Contains(Column))
            {
                Column = "";
            }
            RaisePropertyChanged(() => Columns);
        }

        private RelayCommand _removeCommand;
        /// <summary>
        /// Created on first read and reused afterwards; executing it calls the subclass's Remove.
        /// </summary>
        public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove, false));
        protected abstract void Remove();
        public abstract bool CanRemove { get; }
    }
}
