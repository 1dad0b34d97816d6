using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Conversion.Table;
using Quaneren.Core;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Interfaces;
using Workflow.Orders.Product.Interfaces;
using Workflow.Orders.Product.Properties;

namespace Workflow.Orders.Product
{
	/// <summary>
	/// One line of an order: the product it names, with the properties, materials and files of the
	/// saved product, ready to take the values of the line.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ProductOrder : ObservableObject, IPropertyTopLevel, IPropertyParent
	{
		private readonly IOrder _parent;
		private readonly WorkflowProduct _product;
		private readonly List<Property> _properties;
		private readonly List<MaterialOrder> _materials;
		private RelayCommand _removeCommand;

		/// <summary>
		/// A line whose product id names no saved product; it stays in the order and is never
		/// valid.
		/// </summary>
		public ProductOrder(IOrder parent, TableData data, int row, string productId)
		{
			_parent = parent;
			LineNumber = data.GetLineNumber(row);
			ProductId = productId;
			ProductName = string.Empty;
			_properties = new List<Property>();
			_materials = new List<MaterialOrder>();
		}

		public ProductOrder(IOrder parent, TableData data, int row, WorkflowProduct product)
		{
			_parent = parent;
			_product = product;
			LineNumber = data.GetLineNumber(row);
			ProductId = product.ProductId;
			ProductName = product.ProductName;
			_properties = product.Properties.Select(GetOrderProperty).ToList();
			_materials = product.Materials.Select(m => new MaterialOrder(this, m)).ToList();
		}

		private Property GetOrderProperty(WorkflowProperty property)
		{
			switch (property)
			{
				case WorkflowProductQuantity quantity:
					return new ProductQuantityProperty(this, this, quantity);
				case WorkflowProductOrderId orderId:
					return new ProductOrderIdProperty(this, this, orderId);
				case WorkflowProductBin bin:
					return new ProductBinProperty(this, this, bin);
				case WorkflowProductTemplatesVariable variable:
					switch (variable.ValueType)
					{
						case WorkflowTemplatesVariableType.Length:
							return new ProductTemplatesLengthVariableProperty(this, this, variable);
						case WorkflowTemplatesVariableType.Angle:
							return new ProductTemplatesAngleVariableProperty(this, this, variable);
						case WorkflowTemplatesVariableType.String:
							return new ProductTemplatesStringVariableProperty(this, this, variable);
					}
					break;
			}

			throw new ArgumentOutOfRangeException(nameof(property));
		}

		public int LineNumber { get; }
		public string ProductId { get; }
		public string ProductName { get; }
		public bool ProductExists => _product != null;
		public List<Property> Properties => _properties;
		public List<MaterialOrder> Materials => _materials;

		/// <summary>
		/// Every property of the line: the product's, then each material's with its patterns', then
		/// the nests of nest-based files.
		/// </summary>
		public IEnumerable<Property> AllProperties => _properties
			.Concat(_materials.SelectMany(m => m.AllProperties))
			.Concat(_materials.SelectMany(m => m.Files).SelectMany(f => f.Nests));

		/// <summary>
		/// The properties shown for the line; only the invalid ones when the settings ask for them.
		/// </summary>
		public IEnumerable<Property> ShownProperties => AppSettings.Default.OnlyShowOrderPropertyIssues
			? AllProperties.Where(p => !p.IsPropertyValid)
			: AllProperties;

		public bool IsProductValid => ProductExists
			&& _properties.All(p => p.IsPropertyValid)
			&& _materials.All(m => m.AllPropertiesAreValid)
			&& _materials.SelectMany(m => m.Files).SelectMany(f => f.Nests).All(n => n.IsPropertyValid);

		public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(() => _parent.RemoveProduct(this)));

		/// <summary>
		/// Called once the values of the order line have been copied into the properties.
		/// </summary>
		public void PropertiesProcessed()
		{
			foreach (var property in AllProperties)
			{
				property.PropertiesProcessed();
			}

			RaisePropertyChanged(() => ShownProperties);
			RaisePropertyChanged(() => IsProductValid);
		}

		/// <summary>
		/// Builds the fixed product from the values now chosen for the line.
		/// </summary>
		public WorkflowProduct ToImmutable()
		{
			return new WorkflowProduct(ProductId, _product.ProductType, ProductName, _product.ColumnConfigurationName,
				_properties.Select(p => p.ToImmutable()),
				_materials.Select(m => m.ToImmutable()),
				_product.Tags.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		}

		public ProductType GetProductType()
		{
			return _product?.ProductType ?? ProductType.PatternBased;
		}

		public void PropertyValidityChanged()
		{
			RaisePropertyChanged(() => IsProductValid);
			RaisePropertyChanged(() => ShownProperties);
			_parent.ProductValidityChanged();
		}

		public void DeleteProperty(Property property)
		{
			_properties.Remove(property);
			DeleteFromTop(property);
		}

		public void DeleteFromTop(Property property)
		{
			property.Cleanup();
			RaisePropertyChanged(() => AllProperties);
			PropertyValidityChanged();
		}

		public override void Cleanup()
		{
			foreach (var property in AllProperties)
			{
				property.Cleanup();
			}

			base.Cleanup();
		}
	}
}
