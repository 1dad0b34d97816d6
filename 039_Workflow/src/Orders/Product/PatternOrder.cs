/*
 * Wraps a WorkflowPattern as an editable order whose properties are mutable Property objects. It
 * passes validity changes and deletions to the top-level object and rebuilds a WorkflowPattern
 * through ToImmutable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Orders.Product.Properties;

namespace Workflow.Orders.Product
{
	[Obfuscation(Exclude = true)]
	public class PatternOrder : ObservableObject, IPropertyParent
	{
		private readonly IPropertyTopLevel _topLevel;
		private readonly string _sourceFile;

		public PatternOrder(IPropertyTopLevel parent, string sourceFile, WorkflowPattern pattern)
		{
			_topLevel = parent;
			// Name is assigned before the properties are built because each property constructor
			// receives it.
			Name = pattern.Name;
			PatternId = pattern.PatternId;
			_sourceFile = sourceFile;
			Properties = pattern.Properties.Select(GetOrderProperty).ToList();
		}
		private Property GetOrderProperty(WorkflowProperty property)
		{
			switch (property)
			{
				case WorkflowPatternRotationProperty pattern:
					return new PatternRotationProperty(_topLevel, this, pattern, Name);
				case WorkflowPatternInitialRotation pattern:
					return new PatternInitialRotation(_topLevel, this, pattern, Name);
				case WorkflowTextReplacementProperty pattern:
					return new PatternTextReplacementProperty(_topLevel, this, pattern, Name);
				default:
					// Only rotation, initial-rotation and text-replacement properties are
					// supported; any other kind aborts construction.
					throw new ArgumentOutOfRangeException(nameof(property));
			}
		}
		public WorkflowPattern ToImmutable()
		{
			return new WorkflowPattern(Name,
				PatternId,
				Properties.Select(p => p.ToImmutable()))
			{
				// The owning project file's relative path is carried along so the rebuilt pattern
				// keeps its source.
				SourceFile = _sourceFile,
			};
		}
		public string Name { get; }
		public Guid PatternId { get; }
		public List<Property> Properties { get; }
		/// <summary>
		/// True when the pattern has no properties.
		/// </summary>
		public bool AllPropertiesAreValid => Properties.All(p => p.IsPropertyValid);

		public void PropertyValidityChanged()
		{
			_topLevel.PropertyValidityChanged();
		}
		public void DeleteProperty(Property property)
		{
			Properties.Remove(property);
			_topLevel.DeleteFromTop(property);
		}
	}
}
