using System.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
	public partial class WorkflowProductQuantity
	{
		#region Atomic Elements

		/// <summary>
		/// Version 1 reads this element as an integer. A file that lacks it gets 1, so a quantity
		/// is never left unset.
		/// </summary>
		public static readonly AtomicElement<int> ValueElement = new AtomicElement<int>(
			"_value",
			1,
			new AtomicVersion<int>(1, WorkflowPS8PropertyXmlConstants.V0001.Value, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs)
		);

		/// <summary>
		/// The name of the data column the quantity is read from. It defaults to an empty string
		/// when the file has no such element.
		/// </summary>
		public static readonly AtomicElement<string> ColumnElement = new AtomicElement<string>(
			"_column",
			"",
			new AtomicVersion<string>(1, WorkflowPS8PropertyXmlConstants.V0001.Column, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs)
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
