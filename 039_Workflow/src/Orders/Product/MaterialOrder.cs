/*
 * Wraps a WorkflowMaterial as an editable order, turning its properties into Property objects and
 * its project files into ProjectFileOrder children that share the same top-level object. Validity
 * changes and deletions are passed on to that top level. ToImmutable rebuilds a WorkflowMaterial
 * from the current edited state and attaches a material template looked up from the material
 * property's value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Nesting.Materials;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Orders.Product.Properties;
using Workflow.Utilities;

using R = Workflow.Properties.Resources;

namespace Workflow.Orders.Product
{
	[Obfuscation(Exclude = true)]
	public class MaterialOrder : ObservableObject, IPropertyParent
	{
		private readonly IPropertyTopLevel _parent;
		private readonly string _name;
		private readonly List<Property> _properties;
		private readonly List<ProjectFileOrder> _files;

		public MaterialOrder(IPropertyTopLevel parent, WorkflowMaterial material)
		{
			_parent = parent;
			// Name must be set before the property loop, because GetOrderProperty passes Name to
			// each MaterialProperty it creates.
			_name = material.Name;
			_properties = new List<Property>();
			foreach (WorkflowProperty property in material.Properties)
			{
				_properties.Add(GetOrderProperty(property));
			}
			_files = new List<ProjectFileOrder>();
			foreach (WorkflowProjectFile file in material.Files)
			{
				_files.Add(new ProjectFileOrder(_parent, file));
			}
		}
		private Property GetOrderProperty(WorkflowProperty property)
		{
			switch (property)
			{
				case WorkflowMaterialIdProperty stock:
					return new MaterialProperty(_parent, this, stock, Name);
				default:
					// Only material-id properties are accepted; any other property kind makes the
					// constructor fail.
					throw new ArgumentException("Invalid argument in GetOrderProperty", nameof(property));
			}
		}
		public WorkflowMaterial ToImmutable()
		{
			var properties = new List<WorkflowProperty>();
			MaterialTemplate materialTemplate = null;
			foreach (var property in Properties)
			{
				if (property is MaterialProperty)
				{
					// If several material properties exist, the last one's value decides the
					// template; if there are none, the template stays null.
					materialTemplate = PropertyUtilities.GetMaterialTemplate(property.Value);
				}
				properties.Add(property.ToImmutable());
			}
			var files = new List<WorkflowProjectFile>();
			foreach (var file in Files)
			{
				files.Add(file.ToImmutable());
			}
			return new WorkflowMaterial(Name, properties, files)
			{
				MaterialTemplate = materialTemplate,
			};
		}
		public string Name => _name;
		public List<Property> Properties => _properties;
		public List<ProjectFileOrder> Files => _files;
		public bool AllPropertiesAreValid
		{
			get
			{
				foreach (var property in Properties)
				{
					if (!property.IsPropertyValid)
					{
						return false;
					}
				}
				foreach (ProjectFileOrder file in Files)
				{
					if (!file.AllPropertiesAreValid)
					{
						return false;
					}
				}
				return true;
			}
		}
		/// <summary>
		/// Builds a fresh flat list on each call: the material's own properties first, then each
		/// file's pattern properties in file order.
		/// </summary>
		public List<Property> AllProperties
		{
			get
			{
				var returnValue = new List<Property>();
				returnValue.AddRange(Properties);
				foreach (var file in Files)
				{
					returnValue.AddRange(file.AllProperties);
				}
				return returnValue;
			}
		}
		public void PropertyValidityChanged()
		{
			_parent.PropertyValidityChanged();
		}
		public void DeleteProperty(Property property)
		{
			// Remove does nothing if the property is not in this list, but the top level is
			// notified either way.
			_properties.Remove(property);
			_parent.DeleteFromTop(property);
		}
	}
}
