/*
 * Writes BarcodeCreationToolSettings to XML and reads it back, with the format picked by version.
 * ElementBuilder and ObjectBuilder each keep a static table from version number to a private
 * method. Each hands that table and the call's arguments to AtomicBuilder or AtomicReader. Both
 * tables map only 1, to Build0001. Constants.V0001 names the version 1 elements, such as Text,
 * Height and Rotation.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public static class BarcodeCreationToolSettingsXml
	{
		public static class ElementBuilder
		{
			private static Dictionary<int, AtomicElementBuilderMethod<BarcodeCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<BarcodeCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicElementBuilderDictionary<BarcodeCreationToolSettings> Builders = new AtomicElementBuilderDictionary<BarcodeCreationToolSettings>(GetBuilders());
			public static XElement BuildElement( XName name, BarcodeCreationToolSettings data, int version )
			{
				return AtomicBuilder.BuildElement( Builders, name, data, version );
			}

			private static IEnumerable<XElement> Build0001( BarcodeCreationToolSettings data )
			{
				return AtomicBuilder.BuildPropertyElements( data, 0001 );
			}
		}

		public static class ObjectBuilder
		{
			private static Dictionary<int, AtomicObjectBuilderMethod<BarcodeCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<BarcodeCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			/// <summary>
			/// Built on first use of ObjectBuilder and shared by every later BuildObject call. The
			/// dictionary from GetBuilders goes straight into the AtomicObjectBuilderDictionary
			/// constructor, and this class keeps no other reference to it.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<BarcodeCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<BarcodeCreationToolSettings>(GetBuilders());
			public static BarcodeCreationToolSettings BuildObject( XElement element, int version, System.Func<BarcodeCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject( Builders, element, version, errorRecord );
			}

			private static BarcodeCreationToolSettings Build0001( XElement element, AtomicErrorRecord errorRecord )
			{
				// Reads with the fixed version 1. Adding a version means a new BuildNNNN method
				// and a new key in both GetBuilders tables, while this method stays tied to 1.
				return AtomicReader.BuildObject<BarcodeCreationToolSettings>( element, 0001, errorRecord );
			}
		}

		public static class Constants
		{
			public static class V0001
			{
			    public static readonly XName Text = XName.Get("Text");
			    public static readonly XName PrintWithText = XName.Get("PrintWithText");
			    public static readonly XName Height = XName.Get("Height");
			    public static readonly XName Rotation = XName.Get("Rotation");
			    public static readonly XName TangentToElement = XName.Get("TangentToElement");
			    public static readonly XName IsClearingTextOnCreation = XName.Get("IsClearingTextOnCreation");
			}
		}
	}
}
