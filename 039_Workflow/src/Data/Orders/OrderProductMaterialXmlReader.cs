/*
 * Rebuilds OrderProductMaterial objects from XML, singly or as a list, by handing the element and
 * version to AtomicReader with a table that registers only the version 1 builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderProductMaterialXmlReader
	{

		#region Public methods

		public static OrderProductMaterial BuildObject( XElement element, int version, OrderProductMaterial defaultValue, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject( Builders, element, version, errorRecord );
		}

		/// <summary>
		/// Each direct child element becomes one object, in document order, read with the same
		/// version and one errorRecord shared by all children; null is passed as each child's
		/// default value.
		/// </summary>
		public static List<OrderProductMaterial> BuildList( XElement element, int version, Func<List<OrderProductMaterial>> defaultValueFunction, AtomicErrorRecord errorRecord )
		{
			return element.Elements().Select( e => BuildObject( e, version, null, errorRecord ) ).ToList();
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicObjectBuilderMethod<OrderProductMaterial>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<OrderProductMaterial>>
			{
				{ 1, Build0001 }
			};
		}

		private static OrderProductMaterial Build0001( XElement element, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject<OrderProductMaterial>( element, 1, errorRecord );
		}
		#endregion

		#region Private Data

		private static readonly AtomicObjectBuilderDictionary<OrderProductMaterial> Builders =
			new AtomicObjectBuilderDictionary<OrderProductMaterial>( GetBuilders() );

		#endregion
	}
}
