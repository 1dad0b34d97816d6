/*
 * Fixes the property name to the CsvPatternRotation resource text; the parameterless constructor
 * hands the base an empty value and column and false for read-from-order.
 */
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public partial class WorkflowPatternRotationProperty : WorkflowRotationProperty
	{
		public WorkflowPatternRotationProperty() :
			base(Workflow.Properties.Resources.CsvPatternRotation, "", "", false)
		{
		}

		public WorkflowPatternRotationProperty(string column, string value, bool readFromOrder) :
			base(Workflow.Properties.Resources.CsvPatternRotation, value, column, readFromOrder)
		{
		}
	}
}
