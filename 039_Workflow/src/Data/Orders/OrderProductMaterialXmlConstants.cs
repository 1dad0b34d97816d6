/*
 * Gives the XML names for an OrderProductMaterial: the root, the Version attribute and the version
 * 1 children for id, material mapping and name; the current format version is 1.
 */
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderProductMaterialXmlConstants
	{

		#region Public Data

		public static readonly int CurrentVersion = 1;

		public static readonly XName Root = XName.Get( "OrderProductMaterial" );

		public static readonly XName Version = XName.Get( "Version" );


		public static class V0001
		{
			public static readonly XName IdElement = XName.Get( "Id" );
			public static readonly XName MaterialMappingElement = XName.Get( "MaterialMapping" );
			public static readonly XName Name = XName.Get( "Name" );
		}

		#endregion
	}
}
