/*
 * Names the root element, the version attribute and the version 1 child elements of the order file
 * XML, with 1 as the current format version.
 */
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderFileXmlConstants
	{

		#region Public Data

		public static readonly int CurrentVersion = 1;

		public static readonly XName Root = XName.Get( "OrderFile" );

		public static readonly XName Version = XName.Get( "Version" );


		/// <summary>
		/// Element names for format version 1, the only version registered by the order file
		/// builder and reader.
		/// </summary>
		public static class V0001
		{
			public static readonly XName OrderIds = XName.Get( "OrderIds" );
			public static readonly XName ProductIds = XName.Get( "ProductIds" );
			public static readonly XName MaterialIds = XName.Get( "MaterialIds" );
			public static readonly XName FilePath = XName.Get( "FilePath" );
			public static readonly XName DateTime = XName.Get( "DateTime" );
			public static readonly XName Orders = XName.Get( "Orders" );
		}

		#endregion
	}
}
