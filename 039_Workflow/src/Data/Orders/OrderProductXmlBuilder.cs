/*
 * Writes OrderProduct objects to XML one at a time or as a list, dispatching through a
 * version-keyed builder table whose single version 1 entry emits the property elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderProductXmlBuilder
	{

		#region Public Methods

		public static XElement BuildElement( XName name, OrderProduct data, int version )
		{
			return AtomicBuilder.BuildElement( Builders, name, data, version );
		}

		/// <summary>
		/// Names each child by its runtime type, so a plain OrderProduct becomes an OrderProduct
		/// element, and passes the same version to every item.
		/// </summary>
		public static XElement BuildList( XName name, IEnumerable<OrderProduct> data, int version )
		{
			return new XElement( name, data.Select( p => BuildElement( p.GetType().Name, p, version ) ) );
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicElementBuilderMethod<OrderProduct>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<OrderProduct>>
			{
				{ 1, Build0001 }
			};
		}

		private static IEnumerable<XElement> Build0001( OrderProduct data )
		{
			return AtomicBuilder.BuildPropertyElements( data, 1 );
		}
		
		#endregion

		#region Public Data

		public static readonly AtomicElementBuilderDictionary<OrderProduct> Builders =
			new AtomicElementBuilderDictionary<OrderProduct>( GetBuilders() );

		#endregion
	}
}
