/*
 * Writes EvenlySpacedNotchCreationToolSettings to XML and reads it back, keyed by version. A call
 * to ElementBuilder.BuildElement or ObjectBuilder.BuildObject reaches AtomicBuilder or
 * AtomicReader together with a static version table. In both tables the only key, 1, points to a
 * Build0001 method that uses the library's property-based helpers with version 1. Constants.V0001
 * lists twelve element names. Several come in value and units pairs, such as DistanceFromStart
 * with DistanceFromStartUnits and Every with EveryUnits.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public static class EvenlySpacedNotchCreationToolSettingsXml
	{
		public static class ElementBuilder
		{
			private static Dictionary<int, AtomicElementBuilderMethod<EvenlySpacedNotchCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<EvenlySpacedNotchCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicElementBuilderDictionary<EvenlySpacedNotchCreationToolSettings> Builders = new AtomicElementBuilderDictionary<EvenlySpacedNotchCreationToolSettings>(GetBuilders());
			/// <summary>
			/// The version argument is passed on unchanged together with the table. A caller
			/// writing with version 1 therefore lands on Build0001, the only writer registered
			/// here.
			/// </summary>
			public static XElement BuildElement( XName name, EvenlySpacedNotchCreationToolSettings data, int version )
			{
				return AtomicBuilder.BuildElement( Builders, name, data, version );
			}

			private static IEnumerable<XElement> Build0001( EvenlySpacedNotchCreationToolSettings data )
			{
				return AtomicBuilder.BuildPropertyElements( data, 0001 );
			}
		}

		public static class ObjectBuilder
		{
			private static Dictionary<int, AtomicObjectBuilderMethod<EvenlySpacedNotchCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<EvenlySpacedNotchCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicObjectBuilderDictionary<EvenlySpacedNotchCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<EvenlySpacedNotchCreationToolSettings>(GetBuilders());
			/// <summary>
			/// Reading passes along the element, the version and the error record. The
			/// defaultValueFunction parameter is not handed to AtomicReader in this call.
			/// </summary>
			public static EvenlySpacedNotchCreationToolSettings BuildObject( XElement element, int version, System.Func<EvenlySpacedNotchCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject( Builders, element, version, errorRecord );
			}

			private static EvenlySpacedNotchCreationToolSettings Build0001( XElement element, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject<EvenlySpacedNotchCreationToolSettings>( element, 0001, errorRecord );
			}
		}

		public static class Constants
		{
			/// <summary>
			/// These are names for the version 1 layout. Matching XNames are atomized, so Count and
			/// DistanceFromStart here are the same instances as the names of the same text in
			/// AnchorCreationToolSettingsXml.
			/// </summary>
			public static class V0001
			{
			    public static readonly XName Mode = XName.Get("Mode");
			    public static readonly XName DistanceFromStart = XName.Get("DistanceFromStart");
			    public static readonly XName DistanceFromStartUnits = XName.Get("DistanceFromStartUnits");
			    public static readonly XName DistanceFromEnd = XName.Get("DistanceFromEnd");
			    public static readonly XName DistanceFromEndUnits = XName.Get("DistanceFromEndUnits");
			    public static readonly XName Count = XName.Get("Count");
			    public static readonly XName From = XName.Get("From");
			    public static readonly XName IsBothDirections = XName.Get("IsBothDirections");
			    public static readonly XName Position = XName.Get("Position");
			    public static readonly XName PositionUnits = XName.Get("PositionUnits");
			    public static readonly XName Every = XName.Get("Every");
			    public static readonly XName EveryUnits = XName.Get("EveryUnits");
			}
		}
	}
}
