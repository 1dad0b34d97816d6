/*
 * Reads OrderFile objects back from XML, singly or from a list element, by handing the element and
 * version to AtomicReader with a table whose only builder is version 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderFileXmlReader
	{

		#region Public methods

		public static OrderFile BuildObject( XElement element, int version, OrderFile defaultValue, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject( Builders, element, version, errorRecord );
		}

		/// <summary>
		/// Reads every direct child of element as one OrderFile with the same version and error
		/// record, so the result keeps document order and an element with no children gives an
		/// empty list.
		/// </summary>
		public static List<OrderFile> BuildList( XElement element, int version, Func<List<OrderFile>> defaultValueFunction, AtomicErrorRecord errorRecord )
		{
			return element.Elements().Select( e => BuildObject( e, version, null, errorRecord ) ).ToList();
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicObjectBuilderMethod<OrderFile>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<OrderFile>>
			{
				{ 1, Build0001 }
			};
		}

		private static OrderFile Build0001( XElement element, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject<OrderFile>( element, 1, errorRecord );
		}
		#endregion

		#region Private Data

		private static readonly AtomicObjectBuilderDictionary<OrderFile> Builders =
			new AtomicObjectBuilderDictionary<OrderFile>( GetBuilders() );

		#endregion
	}
}
