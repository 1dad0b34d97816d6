/*
 * Holds the XML names for an Order: the root, the Version attribute, and the version 1 id and
 * products children; format version 1 is current.
 */
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderXmlConstants
	{

		#region Public Data

		public static readonly int CurrentVersion = 1;

		public static readonly XName Root = XName.Get( "Order" );

		public static readonly XName Version = XName.Get( "Version" );


		public static class V0001
		{
			public static readonly XName IdElement = XName.Get( "Id" );
			public static readonly XName ProductsElement = XName.Get( "Products" );
		}

		#endregion
	}
}
