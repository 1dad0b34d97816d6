/*
 * Saves OriginToolSettings as XML and reads it back, with the layout chosen by a version number.
 * ElementBuilder.BuildElement passes a table of writer methods keyed by version, along with the
 * element name, the settings and the version, to AtomicBuilder. ObjectBuilder.BuildObject passes a
 * matching table of readers, the element, the version and an AtomicErrorRecord to AtomicReader.
 * Each table holds only version 1.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Coordinates
{
	public static class OriginToolSettingsXml
	{
		public static class ElementBuilder
		{
			private static Dictionary<int, AtomicElementBuilderMethod<OriginToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<OriginToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			/// <summary>
			/// Filled once, when ElementBuilder is first used. GetBuilders only creates delegates
			/// to static methods, so it does not depend on the order of the other static fields.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<OriginToolSettings> Builders = new AtomicElementBuilderDictionary<OriginToolSettings>(GetBuilders());
			public static XElement BuildElement( XName name, OriginToolSettings data, int version )
			{
				return AtomicBuilder.BuildElement( Builders, name, data, version );
			}

			private static IEnumerable<XElement> Build0001( OriginToolSettings data )
			{
				return AtomicBuilder.BuildPropertyElements( data, 0001 );
			}
		}

		public static class ObjectBuilder
		{
			private static Dictionary<int, AtomicObjectBuilderMethod<OriginToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<OriginToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicObjectBuilderDictionary<OriginToolSettings> Builders = new AtomicObjectBuilderDictionary<OriginToolSettings>(GetBuilders());
			public static OriginToolSettings BuildObject( XElement element, int version, System.Func<OriginToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject( Builders, element, version, errorRecord );
			}

			private static OriginToolSettings Build0001( XElement element, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject<OriginToolSettings>( element, 0001, errorRecord );
			}
		}
	}
}
