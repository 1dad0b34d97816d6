/*
 * Turns OrderProductMaterial objects into XML, singly or as a list, through a table keyed by
 * format version in which version 1 writes the object's property elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderProductMaterialXmlBuilder
	{

		#region Public Methods

		public static XElement BuildElement( XName name, OrderProductMaterial data, int version )
		{
			return AtomicBuilder.BuildElement( Builders, name, data, version );
		}

		/// <summary>
		/// Each item becomes a child named after its runtime type, e.g. OrderProductMaterial,
		/// inside one element called name; an empty sequence yields an empty wrapper element.
		/// </summary>
		public static XElement BuildList( XName name, IEnumerable<OrderProductMaterial> data, int version )
		{
			return new XElement( name, data.Select( p => BuildElement( p.GetType().Name, p, version ) ) );
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicElementBuilderMethod<OrderProductMaterial>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<OrderProductMaterial>>
			{
				{ 1, Build0001 }
			};
		}

		private static IEnumerable<XElement> Build0001( OrderProductMaterial data )
		{
			return AtomicBuilder.BuildPropertyElements( data, 1 );
		}
		
		#endregion

		#region Public Data

		public static readonly AtomicElementBuilderDictionary<OrderProductMaterial> Builders =
			new AtomicElementBuilderDictionary<OrderProductMaterial>( GetBuilders() );

		#endregion
	}
}
