/*
 * Wraps a stored initial-rotation pattern property for editing. Setting Value sends the text
 * through GetAngleValue, with 0 as the second argument, and keeps the resulting number as text.
 * ToImmutable converts Value the same way into a new WorkflowPatternInitialRotation that carries
 * the current Column and ReadFromOrder.
 */
using System.Globalization;
using System.Reflection;
using Workflow.Data.Configuration;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;
using Workflow.Properties;

namespace Workflow.ProductCreate.Properties
{
	using Resources = global::Workflow.Properties.Resources;

	/// <summary>
	/// The rotation of the first copy of a pattern, in degrees.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public sealed class PatternInitialRotation : PatternProperty
	{
		public PatternInitialRotation(WorkflowPatternInitialRotation property, IMaterialPattern parent) : base(property, parent)
		{
		}

		public override string Value
		{
			get => base.Value;
			// Invariant culture writes the number with a point, for example 12.5 and not 12,5,
			// whatever the user's culture is, so the text ToImmutable reads back has one fixed
			// form.
			set => base.Value = Utilities.Utilities.GetAngleValue(value, 0d).ToString(CultureInfo.InvariantCulture);
		}

		public override WorkflowProperty ToImmutable()
		{
			return new WorkflowPatternInitialRotation(Utilities.Utilities.GetAngleValue(Value, 0d), Column, ReadFromOrder);
		}

		public override ColumnType ColumnType => ColumnType.PatternRotationalParameterColumn;

		public override string Nickname => Resources.InitialCopyRotation;

		public override string ImageName => "RotationalProperty";
	}
}
