/*
 * Lists the XML names used for an OrderProduct: the root, the Version attribute, and the version 1
 * children for id, name, quantity and materials; version 1 is current.
 */
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderProductXmlConstants
	{

		#region Public Data

		public static readonly int CurrentVersion = 1;

		public static readonly XName Root = XName.Get( "OrderProduct" );

		public static readonly XName Version = XName.Get( "Version" );


		public static class V0001
		{
			public static readonly XName IdElement = XName.Get( "Id" );
			public static readonly XName Name = XName.Get( "Name" );
			public static readonly XName Quantity = XName.Get( "Quantity" );
			public static readonly XName Materials = XName.Get( "Materials" );
		}

		#endregion
	}
}
