/*
 * Writes an OrderLog to an XML element that carries a Version attribute, choosing the builder for
 * the requested version or falling back to the last one in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderLogXmlBuilder
	{

		#region Public Methods

		/// <summary>
		/// GetBuilders registers only version 1, so a request for version 2 or 0 is written as
		/// version 1, and the attribute records the version actually used, not the one asked for.
		/// </summary>
		public static XElement BuildElement( XName name, OrderLog data, int version )
		{
			//	use the current version unless its not defined
			//	then use the last known version
			int usedVersion = Builders.ContainsKey( version ) ? version : Builders.Last().Key;

			//	add the version number
			XAttribute versionAttribute = new XAttribute( OrderLogXmlConstants.Version, usedVersion );

			//	build the sub-objects
			AtomicElementBuilderMethod<OrderLog> builder = Builders[ usedVersion ];

			return new XElement( name, versionAttribute, builder( data ) );
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicElementBuilderMethod<OrderLog>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<OrderLog>>
			{
				{ 1, Build0001 }
			};
		}

		private static IEnumerable<XElement> Build0001( OrderLog data )
		{
			return AtomicBuilder.BuildPropertyElements( data, 1 );
		}

		#endregion

		#region Public Data

		public static readonly AtomicElementBuilderDictionary<OrderLog> Builders =
			new AtomicElementBuilderDictionary<OrderLog>( GetBuilders() );

		#endregion
	}
}
