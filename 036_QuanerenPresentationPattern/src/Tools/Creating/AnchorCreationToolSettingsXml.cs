/*
 * Writes AnchorCreationToolSettings to XML and reads it back, keyed by a version number. Writing
 * goes from ElementBuilder.BuildElement to AtomicBuilder with a table whose one entry, 1, builds
 * child elements from the settings' properties. Reading goes from ObjectBuilder.BuildObject to
 * AtomicReader with a matching table, and the caller's AtomicErrorRecord goes with it.
 * Constants.V0001 holds the element names for version 1.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public static class AnchorCreationToolSettingsXml
	{
		public static class ElementBuilder
		{
			private static Dictionary<int, AtomicElementBuilderMethod<AnchorCreationToolSettings>> GetBuilders()
			{
				// A second entry with key 1 would make the collection initializer throw. Because
				// the caller is a static field initializer, that failure would surface as a
				// TypeInitializationException on first use of ElementBuilder.
				return new Dictionary<int, AtomicElementBuilderMethod<AnchorCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicElementBuilderDictionary<AnchorCreationToolSettings> Builders = new AtomicElementBuilderDictionary<AnchorCreationToolSettings>(GetBuilders());
			public static XElement BuildElement( XName name, AnchorCreationToolSettings data, int version )
			{
				return AtomicBuilder.BuildElement( Builders, name, data, version );
			}

			private static IEnumerable<XElement> Build0001( AnchorCreationToolSettings data )
			{
				// In C# the literal 0001 is the decimal number 1, the same number as the table key
				// that selects this method.
				return AtomicBuilder.BuildPropertyElements( data, 0001 );
			}
		}

		public static class ObjectBuilder
		{
			private static Dictionary<int, AtomicObjectBuilderMethod<AnchorCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<AnchorCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicObjectBuilderDictionary<AnchorCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<AnchorCreationToolSettings>(GetBuilders());
			public static AnchorCreationToolSettings BuildObject( XElement element, int version, System.Func<AnchorCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject( Builders, element, version, errorRecord );
			}

			private static AnchorCreationToolSettings Build0001( XElement element, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject<AnchorCreationToolSettings>( element, 0001, errorRecord );
			}
		}

		public static class Constants
		{
			/// <summary>
			/// XName.Get with a bare local name gives a name in no namespace. XNames are atomized,
			/// so equal strings such as DistanceFromStart yield the same instance here and in the
			/// other settings classes.
			/// </summary>
			public static class V0001
			{
			    public static readonly XName AnchorStyle = XName.Get("AnchorStyle");
			    public static readonly XName Tool = XName.Get("Tool");
			    public static readonly XName Length = XName.Get("Length");
			    public static readonly XName Radius = XName.Get("Radius");
			    public static readonly XName DistanceFromStart = XName.Get("DistanceFromStart");
			    public static readonly XName DistanceFromEnd = XName.Get("DistanceFromEnd");
			    public static readonly XName Count = XName.Get("Count");
			    public static readonly XName CreateAsElements = XName.Get("CreateAsElements");
			    public static readonly XName IsLabelsVisible = XName.Get("IsLabelsVisible");
			}
		}
	}
}
