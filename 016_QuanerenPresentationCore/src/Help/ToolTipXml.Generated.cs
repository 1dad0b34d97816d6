using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Help
{
	/// <summary>
	/// Provides serialization and deserialization functionality for ToolTip objects.
	/// </summary>
	public static class ToolTipXml
	{
		/// <summary>
		/// Provides access to serialization constants.
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// Provides access to constants for version 1.
			/// </summary>
			public static class V0001
			{
				/// <summary>
				/// The XName for Name.
				/// </summary>
				public static readonly XName Name = XName.Get(nameof(ToolTip.Name));

				/// <summary>
				/// The XName for Tags.
				/// </summary>
				public static readonly XName Tags = XName.Get(nameof(ToolTip.Tags));

				/// <summary>
				/// The XName for ResourceFile.
				/// </summary>
				public static readonly XName ResourceFile = XName.Get(nameof(ToolTip.ResourceFile));

				/// <summary>
				/// The XName for Title.
				/// </summary>
				public static readonly XName Title = XName.Get(nameof(ToolTip.Title));

				/// <summary>
				/// The XName for Description.
				/// </summary>
				public static readonly XName Description = XName.Get(nameof(ToolTip.Description));

				/// <summary>
				/// The XName for Icon.
				/// </summary>
				public static readonly XName Icon = XName.Get(nameof(ToolTip.Icon));

				/// <summary>
				/// The XName for Hotkeys.
				/// </summary>
				public static readonly XName Hotkeys = XName.Get(nameof(ToolTip.Hotkeys));

				/// <summary>
				/// The XName for IsShowingF1.
				/// </summary>
				public static readonly XName IsShowingF1 = XName.Get(nameof(ToolTip.IsShowingF1));

				/// <summary>
				/// The XName for HelpUrlName.
				/// </summary>
				public static readonly XName HelpUrlName = XName.Get(nameof(ToolTip.HelpUrlName));
			}

#region Version Control
			/// <summary>
			/// The XName for Version.
			/// </summary>
			public static readonly XName Version = System.Xml.Linq.XName.Get(nameof(Version));
#endregion
		}

		/// <summary>
		/// Provides access to serialization XElement builder functions.
		/// </summary>
		public static class ElementBuilder
		{
			/// <summary>
			/// The individual element builder methods indexed by version.
			/// Methods will be added to this dictionary as new versions are added.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<ToolTip> Builders = new AtomicElementBuilderDictionary<ToolTip>(GetBuilders());

			/// <summary>
			/// Gets the individual element builder methods.
			/// Methods will be added to this dictionary as new versions are added.
			/// </summary>
			/// <returns>the individual element builder methods.</returns>
			private static Dictionary<int, AtomicElementBuilderMethod<ToolTip>> GetBuilders()
			{
				// Keys are version numbers written into the Version attribute. When a version is
				// added here, a matching reader has to be registered in ObjectBuilder so saved
				// data can be read back.
				return new Dictionary<int, AtomicElementBuilderMethod<ToolTip>>
				{
					{ 1 , Build0001 }
				};
			}

			/// <summary>
			/// Builds an XElement using an ToolTip object.
			/// </summary>
			/// <param name="name">The name of the outer XElement.</param>
			/// <param name="data">The ToolTip containing the data to convert to XElements.</param>
			/// <param name="version">The version to save the list in.</param>
			/// <returns>An XElement named name containing one child element for each serialized value using the desired version.</returns>
			public static XElement BuildElement(XName name, ToolTip data, int version)
			{
				// A version with no registered builder falls back to the key of the last entry in
				// Builders, so requesting 0 or 5 today produces version 1 output instead of
				// failing.
				var currentVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;

				// The attribute records the version actually used rather than the one requested,
				// so a reader sees 1 even when 5 was asked for.
				var versionAttribute = new XAttribute(Constants.Version, currentVersion);
				var builder = Builders[currentVersion];

				// The element holds the version attribute first, followed by one child element per
				// serialized value from the chosen builder.
				return new XElement(name, versionAttribute, builder(data));
			}

			/// <summary>
			/// Builds an XElement using a list of ToolTip objects.
			/// </summary>
			/// <param name="name">The name of the outer XElement.</param>
			/// <param name="data">The list of ToolTip containing the data to convert to XElements.</param>
			/// <param name="version">The version to save the list in.</param>
			/// <returns>An XElement named name containing one child element for each serialized value using the desired version.</returns>
			public static XElement BuildFromList(XName name, List<ToolTip> data, int version)
			{
				// Each child is named after the runtime type of its item, so an instance of a
				// derived type gets that type's name rather than ToolTip. An empty list yields an
				// empty outer element, and a null entry throws at GetType.
				return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
			}

			/// <summary>
			/// Builds the child elements of a ToolTip using version 1.
			/// </summary>
			/// <param name="data">The ToolTip containing the data to convert to XElements.</param>
			/// <returns>One XElement for each serialized value.</returns>
			private static IEnumerable<XElement> Build0001(ToolTip data)
			{
				// The version is fixed at 1 here, independent of the version requested by the
				// caller, because this method defines the version 1 layout.
				return AtomicBuilder.BuildPropertyElements<ToolTip>(data, 1, null);
			}
		}

		/// <summary>
		/// Provides access to deserialization XElement builder functions.
		/// </summary>
		public static class ObjectBuilder
		{
			/// <summary>
			/// Gets the individual object builder methods.
			/// Methods will be added to this dictionary as new versions are added.
			/// </summary>
			/// <returns>the individual object builder methods.</returns>
			private static Dictionary<int, AtomicObjectBuilderMethod<ToolTip>> GetBuilders()
			{
				// Keys must match the version numbers ElementBuilder writes; each entry reads the
				// layout produced by the builder with the same key.
				return new Dictionary<int, AtomicObjectBuilderMethod<ToolTip>>
				{
					{ 1 , Build0001 }
				};
			}

			/// <summary>
			/// The individual object builder methods indexed by version.
			/// Methods will be added to this dictionary as new versions are added.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<ToolTip> Builders = new AtomicObjectBuilderDictionary<ToolTip>(GetBuilders());

			/// <summary>
			/// Builds an ToolTip object from an XElement.
			/// </summary>
			/// <param name="element">The XElement containing the data to build the ToolTip from.</param>
			/// <param name="version">The version of the XElement to parse.</param>
			/// <param name="defaultValueFunction">The function to call to create a default value if we are unable to create a valid object from the element. Pass null if you don't want a default value.</param>
			/// <param name="errorRecord">The operation-wide error record.</param>
			/// <returns>An ToolTip object built from the XElement.</returns>
			public static ToolTip BuildObject(XElement element, int version, System.Func<ToolTip> defaultValueFunction, AtomicErrorRecord errorRecord)
			{
				// The version argument selects which registered reader parses the element;
				// failures are reported through the shared error record.
				return AtomicReader.BuildObject<ToolTip>(Builders, element, version, errorRecord);
			}

			/// <summary>
			/// Builds a list of ToolTip objects from an XElement.
			/// </summary>
			/// <param name="element">The XElement containing the data to build the ToolTip list from.</param>
			/// <param name="version">The version to save the list in.</param>
			/// <param name="defaultValueFunction">The function to call to create a default value if we are unable to create a valid object from the element. Pass null if you don't want a default value.</param>
			/// <param name="errorRecord">The operation-wide error record.</param>
			/// <returns>A list of ToolTip objects built from the XElement.</returns>
			public static List<ToolTip> BuildList(XElement element, int version, System.Func<List<ToolTip>> defaultValueFunction, AtomicErrorRecord errorRecord)
			{
				// Every child element is read regardless of its name, so the list mirrors the
				// order of the children. All items share one error record, and each gets null as
				// its default function.
				return new List<ToolTip>(element.Elements().Select(e => BuildObject(e, version, null, errorRecord)));
			}

			/// <summary>
			/// Builds a ToolTip object from an XElement using version 1.
			/// </summary>
			/// <param name="element">The XElement containing the data to build the ToolTip from.</param>
			/// <param name="errorRecord">The operation-wide error record.</param>
			/// <returns>A ToolTip object built from the XElement.</returns>
			private static ToolTip Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				// Reads the version 1 layout only, with the version fixed at 1 to match Build0001
				// in ElementBuilder.
				return AtomicReader.BuildObject<ToolTip>(element, 1, errorRecord, null);
			}
		}
	}
}
