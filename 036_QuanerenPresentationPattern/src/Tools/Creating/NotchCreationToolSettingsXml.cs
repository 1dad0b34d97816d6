/*
 * Writes NotchCreationToolSettings to XML and reads it back by version number. ElementBuilder
 * sends the settings, element name and version to AtomicBuilder with a table that maps version 1
 * to a property-based writer. ObjectBuilder sends the element, version and AtomicErrorRecord to
 * AtomicReader with a matching reader table. Constants.V0001 names three version 1 elements:
 * Notch, SelectedToolReference and IsLabelsVisible.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public static class NotchCreationToolSettingsXml
	{
		public static class ElementBuilder
		{
			private static Dictionary<int, AtomicElementBuilderMethod<NotchCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicElementBuilderMethod<NotchCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicElementBuilderDictionary<NotchCreationToolSettings> Builders = new AtomicElementBuilderDictionary<NotchCreationToolSettings>(GetBuilders());
			public static XElement BuildElement( XName name, NotchCreationToolSettings data, int version )
			{
				return AtomicBuilder.BuildElement( Builders, name, data, version );
			}

			private static IEnumerable<XElement> Build0001( NotchCreationToolSettings data )
			{
				return AtomicBuilder.BuildPropertyElements( data, 0001 );
			}
		}

		public static class ObjectBuilder
		{
			/// <summary>
			/// Keys are version numbers. Registering version 2 means adding an entry here and in
			/// ElementBuilder.GetBuilders, each pointing to its own BuildNNNN method.
			/// </summary>
			private static Dictionary<int, AtomicObjectBuilderMethod<NotchCreationToolSettings>> GetBuilders()
			{
				return new Dictionary<int, AtomicObjectBuilderMethod<NotchCreationToolSettings>>()
				{
					{ 1, Build0001 },
				};
			}

			private static readonly AtomicObjectBuilderDictionary<NotchCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<NotchCreationToolSettings>(GetBuilders());
			public static NotchCreationToolSettings BuildObject( XElement element, int version, System.Func<NotchCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject( Builders, element, version, errorRecord );
			}

			/// <summary>
			/// Hands the fixed version 1 and the error record to AtomicReader's generic overload
			/// for this settings type.
			/// </summary>
			private static NotchCreationToolSettings Build0001( XElement element, AtomicErrorRecord errorRecord )
			{
				return AtomicReader.BuildObject<NotchCreationToolSettings>( element, 0001, errorRecord );
			}
		}

		public static class Constants
		{
			public static class V0001
			{
				/// <summary>
				/// IsLabelsVisible here and in AnchorCreationToolSettingsXml resolves to the same
				/// atomized XName.
				/// </summary>
				public static readonly XName Notch = XName.Get("Notch");
				public static readonly XName SelectedToolReference = XName.Get("SelectedToolReference");
				public static readonly XName IsLabelsVisible = XName.Get("IsLabelsVisible");
			}
		}
	}
}
