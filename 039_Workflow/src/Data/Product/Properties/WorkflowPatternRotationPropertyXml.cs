using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
	public partial class WorkflowPatternRotationProperty
	{
		#region Atomic Elements

		//For he properties that are build out-of-the box for the workflow data publishing, we 
		//want to read the values from the CSV file from the certain columns. The column 
		//name is defined in this element
		public static readonly AtomicElement<string> ColumnElement = new AtomicElement<string>(
			"_column",
			"",
			new AtomicVersion<string>(1, WorkflowPS8PropertyXmlConstants.V0001.Column, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs)
		);

		/// <summary>
		/// The rotation is kept as a string and read without parsing, so any text in the column
		/// survives a save and reload unchanged.
		/// </summary>
		public static readonly AtomicElement<string> ValueElement = new AtomicElement<string>(
			"_value",
			"",
			new AtomicVersion<string>(1, WorkflowPS8PropertyXmlConstants.V0001.Value, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs)
		);

		//The flag is used to indicate whether the value of this property came from the order or from 
		//the template. Mostly it is used to save information about modifications; so we first want 
		//to compare if the value is from the order and is not changed - in such case no need to save the information,
		//because it is already there. Also this flag drives whether or not the web UI shows the information about 
		//possibility to modify this property for the order. So only if it is set to True - the property will be
		//available to modify. 
		public static readonly AtomicElement<bool> ReadFromOrderElement = new AtomicElement<bool>(
			"_readFromOrder",
			true,
			new AtomicVersion<bool>(1, WorkflowPS8PropertyXmlConstants.V0001.ReadFromOrder, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
		);

		#endregion
	}
}
