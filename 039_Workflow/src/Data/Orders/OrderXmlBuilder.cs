/*
 * Serializes Order objects to XML singly or as a list, passing AtomicBuilder a version-keyed table
 * whose only entry is version 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderXmlBuilder
	{

		#region Public Methods

		public static XElement BuildElement( XName name, Order data, int version )
		{
			return AtomicBuilder.BuildElement( Builders, name, data, version );
		}

		/// <summary>
		/// Produces one wrapper element called name that holds a child per order, each named by its
		/// runtime type, e.g. Order.
		/// </summary>
		public static XElement BuildList( XName name, IEnumerable<Order> data, int version )
		{
			return new XElement( name, data.Select( p => BuildElement( p.GetType().Name, p, version ) ) );
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicElementBuilderMethod<Order>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<Order>>
			{
				{ 1, Build0001 }
			};
		}

		private static IEnumerable<XElement> Build0001( Order data )
		{
			return AtomicBuilder.BuildPropertyElements( data, 1 );
		}
		
		#endregion

		#region Public Data

		public static readonly AtomicElementBuilderDictionary<Order> Builders =
			new AtomicElementBuilderDictionary<Order>( GetBuilders() );

		#endregion
	}
}
