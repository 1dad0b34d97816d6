/*
 * Reads Order objects back from XML, one element or a list, by delegating to AtomicReader with a
 * table that holds only the version 1 builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderXmlReader
	{

		#region Public methods

		public static Order BuildObject( XElement element, int version, Order defaultValue, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject( Builders, element, version, errorRecord );
		}

		/// <summary>
		/// Reads each direct child as an Order with the same version and a shared error record,
		/// keeping document order; null is passed as each child's default value.
		/// </summary>
		public static List<Order> BuildList( XElement element, int version, Func<List<Order>> defaultValueFunction, AtomicErrorRecord errorRecord )
		{
			return element.Elements().Select( e => BuildObject( e, version, null, errorRecord ) ).ToList();
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicObjectBuilderMethod<Order>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<Order>>
			{
				{ 1, Build0001 }
			};
		}

		private static Order Build0001( XElement element, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject<Order>( element, 1, errorRecord );
		}
		#endregion

		#region Private Data

		private static readonly AtomicObjectBuilderDictionary<Order> Builders =
			new AtomicObjectBuilderDictionary<Order>( GetBuilders() );

		#endregion
	}
}
