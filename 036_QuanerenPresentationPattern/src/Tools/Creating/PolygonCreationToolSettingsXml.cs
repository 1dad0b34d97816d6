/*
 * Writes PolygonCreationToolSettings to XML and reads it back, keyed by version. Each direction
 * has a static table from version to a private Build0001 method. The table is handed, with the
 * arguments, to AtomicBuilder or AtomicReader, and only version 1 is registered. Constants.V0001
 * holds the version 1 element names Sides, Length, LengthMode and IsCreatingLineElements.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public static class PolygonCreationToolSettingsXml
	{
		public static class ElementBuilder
		{
			private static Dictionary<int, AtomicElementBuilderMethod<PolygonCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<PolygonCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			/// <summary>
			/// Initialized once per AppDomain, on first use of ElementBuilder, and reused for every
			/// BuildElement call after that.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<PolygonCreationToolSettings> Builders = new AtomicElementBuilderDictionary<PolygonCreationToolSettings>(GetBuilders());
			public static XElement BuildElement( XName name, PolygonCreationToolSettings data, int version )
			{
				return AtomicBuilder.BuildElement( Builders, name, data, version );
			}

			private static IEnumerable<XElement> Build0001( PolygonCreationToolSettings data )
			{
				// Produces the child elements from the settings' properties for version 1. The
				// literal 0001 equals 1, the key that maps here.
				return AtomicBuilder.BuildPropertyElements( data, 0001 );
			}
		}

		public static class ObjectBuilder
		{
			private static Dictionary<int, AtomicObjectBuilderMethod<PolygonCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<PolygonCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicObjectBuilderDictionary<PolygonCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<PolygonCreationToolSettings>(GetBuilders());
			public static PolygonCreationToolSettings BuildObject( XElement element, int version, System.Func<PolygonCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject( Builders, element, version, errorRecord );
			}

			private static PolygonCreationToolSettings Build0001( XElement element, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject<PolygonCreationToolSettings>( element, 0001, errorRecord );
			}
		}

		public static class Constants
		{
			public static class V0001
			{
			    /// <summary>
			    /// These names have no namespace. Length is the same atomized XName as Length in
			    /// AnchorCreationToolSettingsXml.
			    /// </summary>
			    public static readonly XName Sides = XName.Get("Sides");
			    public static readonly XName Length = XName.Get("Length");
			    public static readonly XName LengthMode = XName.Get("LengthMode");
			    public static readonly XName IsCreatingLineElements = XName.Get("IsCreatingLineElements");
			}
		}
	}
}
