/*
 * Holds the version 1 XML element names for a destination product: product and order identifiers,
 * material name, quantity, and pattern names and ids. They are grouped under V0001 like the other
 * XML constant classes.
 */
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class DestinationProductXmlConstants
	{
		public static class V0001
		{
			public static readonly XName ProductName = XName.Get( "ProductName" );
			public static readonly XName ProductId = XName.Get( "ProductId" );

			public static readonly XName OrderNumber = XName.Get( "OrderNumber" );

			public static readonly XName MaterialName = XName.Get( "MaterialName" );
			public static readonly XName Quantity = XName.Get( "Quantity" );
			public static readonly XName PatternNames = XName.Get( "PatternNames" );
			public static readonly XName PatternIds = XName.Get( "PatternIds" );
		}
	}
}
