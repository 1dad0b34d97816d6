/*
 * Writes TextCreationToolSettings to XML and reads it back under a version number.
 * ElementBuilder.BuildElement and ObjectBuilder.BuildObject each pass a static version table plus
 * their arguments to AtomicBuilder or AtomicReader. Problems while reading go to the caller's
 * AtomicErrorRecord. Both tables hold only version 1, whose methods call the property-based
 * helpers with that version. Constants.V0001 lists thirteen element names. Text, Height, Rotation,
 * TangentToElement and IsClearingTextOnCreation also appear in BarcodeCreationToolSettingsXml.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public static class TextCreationToolSettingsXml
	{
		public static class ElementBuilder
		{
			/// <summary>
			/// Returns a new dictionary on each call. It is called only from the Builders
			/// initializer, so it runs once per type initialization.
			/// </summary>
			private static Dictionary<int, AtomicElementBuilderMethod<TextCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<TextCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicElementBuilderDictionary<TextCreationToolSettings> Builders = new AtomicElementBuilderDictionary<TextCreationToolSettings>(GetBuilders());
			public static XElement BuildElement( XName name, TextCreationToolSettings data, int version )
			{
				return AtomicBuilder.BuildElement( Builders, name, data, version );
			}

			private static IEnumerable<XElement> Build0001( TextCreationToolSettings data )
			{
				return AtomicBuilder.BuildPropertyElements( data, 0001 );
			}
		}

		public static class ObjectBuilder
		{
			private static Dictionary<int, AtomicObjectBuilderMethod<TextCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<TextCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicObjectBuilderDictionary<TextCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<TextCreationToolSettings>(GetBuilders());
			/// <summary>
			/// The element, version and error record go to AtomicReader. A version with no key in
			/// the table is left for AtomicReader to handle.
			/// </summary>
			public static TextCreationToolSettings BuildObject( XElement element, int version, System.Func<TextCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject( Builders, element, version, errorRecord );
			}

			private static TextCreationToolSettings Build0001( XElement element, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject<TextCreationToolSettings>( element, 0001, errorRecord );
			}
		}

		public static class Constants
		{
			/// <summary>
			/// Font settings take six names: IsUsingSystemFont, FontFamilyName, FontSize,
			/// FontStyle, FontScaleX and FontScaleY. The remaining seven cover text, placement and
			/// character-element creation. XNames are atomized, so Text here is the same instance
			/// as Text in BarcodeCreationToolSettingsXml.
			/// </summary>
			public static class V0001
			{
			    public static readonly XName Text = XName.Get("Text");
			    public static readonly XName Height = XName.Get("Height");
			    public static readonly XName Rotation = XName.Get("Rotation");
			    public static readonly XName TangentToElement = XName.Get("TangentToElement");
			    public static readonly XName IsUsingSystemFont = XName.Get("IsUsingSystemFont");
			    public static readonly XName FontFamilyName = XName.Get("FontFamilyName");
			    public static readonly XName FontSize = XName.Get("FontSize");
			    public static readonly XName FontStyle = XName.Get("FontStyle");
			    public static readonly XName FontScaleX = XName.Get("FontScaleX");
			    public static readonly XName FontScaleY = XName.Get("FontScaleY");
			    public static readonly XName IsCreatingCharacterElements = XName.Get("IsCreatingCharacterElements");
			    public static readonly XName IsRotatingCharacterElementsByCentroid = XName.Get("IsRotatingCharacterElementsByCentroid");
			    public static readonly XName IsClearingTextOnCreation = XName.Get("IsClearingTextOnCreation");
			}
		}
	}
}
