/*
 * Holds the version 1 XML element names for a destination file entry: creation time, file name,
 * material id and name, and its product list.
 */
using System.Xml.Linq;

namespace Workflow.Data.Orders
{
	public static class DestinationFileXmlConstants
	{
		public static class V0001
		{
			public static readonly XName CreationTime = XName.Get( "CreationTime" );
			public static readonly XName FileName = XName.Get( "FileName" );
			public static readonly XName MaterialId = XName.Get( "MaterialId" );
			public static readonly XName MaterialName = XName.Get( "MaterialName" );
			public static readonly XName Products = XName.Get( "Products" );
		}
	}
}
