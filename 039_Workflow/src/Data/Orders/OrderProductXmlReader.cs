/*
 * Reads OrderProduct objects from XML singly or in bulk, dispatching through a version-keyed table
 * with only the version 1 builder, which calls AtomicReader's generic overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderProductXmlReader
	{

		#region Public methods

		public static OrderProduct BuildObject( XElement element, int version, OrderProduct defaultValue, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject( Builders, element, version, errorRecord );
		}

		/// <summary>
		/// Maps each direct child of element to one OrderProduct in document order, with the same
		/// version and error record; an element with no children gives an empty list.
		/// </summary>
		public static List<OrderProduct> BuildList( XElement element, int version, Func<List<OrderProduct>> defaultValueFunction, AtomicErrorRecord errorRecord )
		{
			return element.Elements().Select( e => BuildObject( e, version, null, errorRecord ) ).ToList();
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicObjectBuilderMethod<OrderProduct>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<OrderProduct>>
			{
				{ 1, Build0001 }
			};
		}

		private static OrderProduct Build0001( XElement element, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject<OrderProduct>( element, 1, errorRecord );
		}
		#endregion

		#region Private Data

		private static readonly AtomicObjectBuilderDictionary<OrderProduct> Builders =
			new AtomicObjectBuilderDictionary<OrderProduct>( GetBuilders() );

		#endregion
	}
}
