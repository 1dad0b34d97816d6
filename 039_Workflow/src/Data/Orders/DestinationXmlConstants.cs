/*
 * Holds the version 1 XML element names for a destination: its name, its path and its file list.
 */
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class DestinationXmlConstants
	{
		public static class V0001
		{
			public static readonly XName Name = XName.Get( "Name" );
			public static readonly XName Path = XName.Get( "Path" );
			public static readonly XName Files = XName.Get( "Files" );
		}
	}
}
