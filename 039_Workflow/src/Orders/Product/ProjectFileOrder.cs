/*
 * Wraps a WorkflowProjectFile as an editable order whose content depends on the product type
 * reported by the top level. Patterns are always wrapped, while nests are wrapped only for
 * nest-based products. Validity checks and the flat property list cover patterns alone, deletion
 * handles nests alone, and ToImmutable emits nests for nest-based products and patterns otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Orders.Product.Properties;
using Workflow.Utilities;

namespace Workflow.Orders.Product
{
	public class ProjectFileOrder : IPropertyParent
	{
		private readonly IPropertyTopLevel _topLevel;

		public ProjectFileOrder(IPropertyTopLevel parent, WorkflowProjectFile projectFile)
		{
			// _topLevel must be set before the NestOrders are built, since their constructors can
			// notify this object, which passes the notice to _topLevel.
			_topLevel = parent;
			RelativePath = projectFile.RelativePath;
			ProductType = parent.GetProductType();
			Patterns = new List<PatternOrder>();
			Nests = new List<NestOrder>();
			foreach (var wp in projectFile.WorkflowPatterns)
			{
				Patterns.Add(new PatternOrder(parent, projectFile.RelativePath, wp));
			}
			if (ProductType == ProductType.NestBased)
			{
				// One map is shared by every NestOrder of the file; ToDictionary throws if two
				// nests have the same id.
				var nestDict = projectFile.WorkflowNests.ToDictionary(n => n.NestId, n => n.Name);
				foreach (var wp in projectFile.WorkflowNests)
				{
					Nests.Add(new NestOrder(_topLevel, this, wp, nestDict));
				}
			}
		}
		public ProductType ProductType { get; }
		public string RelativePath { get; }
		public List<PatternOrder> Patterns { get; }
		public List<NestOrder> Nests { get; }

		public bool AllPropertiesAreValid
		{
			get
			{
				foreach (PatternOrder pattern in Patterns)
				{
					if (!pattern.AllPropertiesAreValid)
					{
						return false;
					}
				}
				return true;
			}
		}

		public List<Property> AllProperties
		{
			get
			{
				var returnValue = new List<Property>();
				foreach (var pattern in Patterns)
				{
					returnValue.AddRange(pattern.Properties);
				}
				return returnValue;
			}
		}

		public void PropertyValidityChanged()
		{
			_topLevel.PropertyValidityChanged();
		}
		public void DeleteProperty(Property property)
		{
			// Any property other than a NestOrder is ignored here.
			if (property is NestOrder nestProperty)
			{
				Nests.Remove(nestProperty);
				_topLevel.DeleteFromTop(property);
			}
		}
		public WorkflowProjectFile ToImmutable()
		{
			// For nest-based products the patterns are left out of the result; for other products
			// the nests are.
			if (ProductType == ProductType.NestBased)
			{
				var nests = new List<WorkflowNest>();
				foreach (NestOrder nest in Nests)
				{
					nests.Add(nest.Immutable());
				}
				return new WorkflowProjectFile(RelativePath, nests);
			}
			else
			{
				var patterns = new List<WorkflowPattern>();
				foreach (var p in Patterns)
				{
					patterns.Add(p.ToImmutable());
				}
				return new WorkflowProjectFile(RelativePath, patterns);
			}
		}
	}
}
