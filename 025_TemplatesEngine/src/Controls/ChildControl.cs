/*
 * A control whose positioner type and measured-length flag are fixed at construction, which always
 * reports using a variable and always gives empty bounds; changes are made by building a new
 * instance.
 */
using System;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Templates.Engine.Properties;

namespace Templates.Engine.Controls
{
	[Serializable, DataContract, System.Reflection.Obfuscation( Exclude = true )]
	public sealed class ChildControl : Control
	{
		public ChildControl( ControlPositionerType controlType, bool canUseMeasuredLength, string variableName = null, double value = 0.0d )
			: base( variableName, value )
		{
			ControlType = controlType;
			CanUseMeasuredLengthVariable = canUseMeasuredLength;
		}

		public override ControlPositionerType ControlType { get; }

		public override bool UsesVariable => true;

		public override bool CanUseMeasuredLengthVariable { get; }

		public override Control With( string variableName = null, double? value = null )
		{
			// An argument left null keeps the current variable name or value, so With() with no
			// arguments returns an equal copy.
			return new ChildControl( ControlType, CanUseMeasuredLengthVariable, variableName ?? VariableName, value ?? Value );
		}

		public override RectangularBounds GetBounds( TemplatePattern pattern )
		{
			return new RectangularBounds();
		}
	}
}
