/*
 * Reads an OrderLog from XML by passing the element and version to AtomicReader with a table that
 * holds only the version 1 builder.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderLogXmlReader
	{

		#region Public methods

		/// <summary>
		/// Takes no default value, and this class offers no list reader, so each call yields a
		/// single log.
		/// </summary>
		public static OrderLog BuildObject( XElement element, int version, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject( Builders, element, version, errorRecord );
		}

		#endregion

		#region Private methods

		private static Dictionary<int, AtomicObjectBuilderMethod<OrderLog>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<OrderLog>>
			{
				{ 1, Build0001 }
			};
		}

		/// <summary>
		/// Version 1 reads the whole object through AtomicReader's generic overload with version 1.
		/// </summary>
		private static OrderLog Build0001( XElement element, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject<OrderLog>( element, 1, errorRecord );
		}
		#endregion

		#region Private Data

		private static readonly AtomicObjectBuilderDictionary<OrderLog> Builders =
			new AtomicObjectBuilderDictionary<OrderLog>( GetBuilders() );

		#endregion
	}
}
