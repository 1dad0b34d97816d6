/*
 * Pattern property for rotation: it reports a rotational-parameter column type, a
 * rotation-constraint label and image, and converts itself to an immutable rotation property.
 */
using Workflow.Data.Configuration;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;
using System.Reflection;
using Workflow.Properties;

namespace Workflow.ProductCreate.Properties
{
	using Resources = global::Workflow.Properties.Resources;

	[Obfuscation(Exclude = true)]
	public sealed class PatternRotationProperty : PatternProperty
	{
		public override WorkflowProperty ToImmutable()
		{
            // Builds a new immutable rotation property from the current Column, Value and
            // ReadFromOrder.
            return new WorkflowPatternRotationProperty(Column, Value, ReadFromOrder);
		}

		public PatternRotationProperty(WorkflowPatternRotationProperty property, IMaterialPattern parent) : base(property, parent)
		{
		}

		/// <summary>
		/// This fixed column type is what sets this property apart from other pattern properties.
		/// </summary>
		public override ColumnType ColumnType => ColumnType.PatternRotationalParameterColumn;

		public override string Nickname => Resources.RotationConstraint;

		public override string ImageName => "RotationConstraint";
	}
}
