/*
 * Rotation property for a pattern's starting angle, named by the CsvPatternInitialRotation
 * resource and holding a double value. Three static element descriptors map the column, value and
 * read-from-order fields to version-1 XML names, and Rotation turns the stored value back into an
 * angle.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
using Workflow.Properties;
using Workflow.Utilities;

namespace Workflow.Data.Product.Properties
{
	using Resources = global::Workflow.Properties.Resources;

	[Obfuscation(Exclude=true)]
	public class WorkflowPatternInitialRotation : WorkflowRotationProperty
	{
        public static readonly AtomicElement<string> ColumnElement = new AtomicElement<string>("_column", string.Empty,
            new AtomicVersion<string>(1, WorkflowPS8PropertyXmlConstants.V0001.Column, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<double> ValueElement = new AtomicElement<double>("_value", 0.0,
            new AtomicVersion<double>(1, WorkflowPS8PropertyXmlConstants.V0001.Value, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
        /// <summary>
        /// Its default argument is true, whereas the parameterless constructor passes false for the
        /// same flag.
        /// </summary>
        public static readonly AtomicElement<bool> ReadFromOrderElement = new AtomicElement<bool>("_readFromOrder", true,
            new AtomicVersion<bool>(1, WorkflowPS8PropertyXmlConstants.V0001.ReadFromOrder, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public WorkflowPatternInitialRotation() : base(Resources.CsvPatternInitialRotation, 0.0, string.Empty, false)
		{
		}

        public WorkflowPatternInitialRotation(double value, string column, bool readFromOrder)
            : base(Resources.CsvPatternInitialRotation, value, column, readFromOrder)
		{
		}
        
        public double Rotation
        {
            // The value goes through ToString and then GetAngleValue, with 0.0 handed over as the
            // fallback.
            get { return Utilities.Utilities.GetAngleValue(Value.ToString(), 0.0); }
        }
	}
}
