/*
 * Writes OrderFile objects to XML, one at a time or as a list, through a version-keyed table whose
 * only entry, version 1, emits the object's property elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderFileXmlBuilder
	{

		#region Public Methods

		public static XElement BuildElement( XName name, OrderFile data, int version )
		{
			return AtomicBuilder.BuildElement( Builders, name, data, version );
		}

		/// <summary>
		/// Wraps the items in one element called name, with each child named by its runtime type,
		/// e.g. "OrderFile" for a plain OrderFile; the same version passes to every child.
		/// </summary>
		public static XElement BuildList( XName name, IEnumerable<OrderFile> data, int version )
		{
			return new XElement( name, data.Select( p => BuildElement( p.GetType().Name, p, version ) ) );
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicElementBuilderMethod<OrderFile>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<OrderFile>>
			{
				{ 1, Build0001 }
			};
		}

		private static IEnumerable<XElement> Build0001( OrderFile data )
		{
			return AtomicBuilder.BuildPropertyElements( data, 1 );
		}

		#endregion

		#region Public Data

		public static readonly AtomicElementBuilderDictionary<OrderFile> Builders =
			new AtomicElementBuilderDictionary<OrderFile>( GetBuilders() );

		#endregion
	}
}
