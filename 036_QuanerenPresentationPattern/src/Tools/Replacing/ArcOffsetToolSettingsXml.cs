using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Atomic = Quaneren.Core.Serialization.AtomicBuilder;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	/// <summary>
	/// Provides serialization methods and constants for instances of type <see cref="ArcOffsetToolSettings"/>.
	/// </summary>
	public static class ArcOffsetToolSettingsXml
	{
		#region Public APIs
		
		/// <summary>
		/// Contains the constant XElement/XAttribute names for expressing an instance of type <see cref="ArcOffsetToolSettings"/>.
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// A constant name value identifying the serialization type and version for the element.
			/// </summary>
			public static readonly XName Version = XName.Get("Version");
			
			

			/// <summary>
			/// Contains the constant XElement/XAttribute names for elements introduced in version 0001.
			/// </summary>
			public static class V0001
			{
				/// <summary>
				/// A constant name value identifying an XElement containing an instance of type <see cref="double"/>,
				/// found in the property <see cref="ArcOffsetToolSettings.Offset"/>.
				/// </summary>
				public static readonly XName Offset = XName.Get("Offset");
			}
		}
		
		/// <summary>
		/// Contains methods for declaring an XML element instance of type <see cref="ArcOffsetToolSettings"/>.
		/// </summary>
		public static class ElementBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the properties for each version.
			/// </summary>
			private static Dictionary<int, AtomicElementBuilderMethod<ArcOffsetToolSettings>> GetBuilders()
			{
				// Each key is the number written to the Version attribute. Keep old entries when
				// adding newer ones so existing output still loads.
				return new Dictionary<int, AtomicElementBuilderMethod<ArcOffsetToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of element-building methods by version.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<ArcOffsetToolSettings> Builders =
				new AtomicElementBuilderDictionary<ArcOffsetToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Declares an XML element of type <see cref="ArcOffsetToolSettings"/>,
			/// with the specified XML name node and specified serialization version.
			/// </summary>
			/// <param name="name">An XName instance containing the XML element name.</param>
			/// <param name="data">An object instance containing the details of the declared element.</param>
			/// <param name="version">The target serialization version to use when declaring the specified XML element.</param>
			public static XElement BuildElement(
				XName name,
				ArcOffsetToolSettings data,
				int version)
			{
				// A version with no builder falls back to the last entry the dictionary enumerates
				// instead of throwing. For example, asking for 3 writes Version="1".
				var resolvedVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
				// The attribute records the resolved version, not the requested one.
				var resolvedAttribute = new XAttribute(Constants.Version, resolvedVersion);
				// The lookup cannot miss, because the key was either checked or taken from the
				// dictionary.
				var builder = Builders[resolvedVersion];

				// The version attribute comes first, followed by the child elements produced for
				// the data.
				return new XElement(name, resolvedAttribute, builder(data));
			}
			#endregion
			
			#region V0001
			
			/// <summary>
			/// Constructs the child element collection for the specified data
			/// with the implementation defined in version 0001.
			/// </summary>
			private static IEnumerable<XElement> Build0001(ArcOffsetToolSettings data)
			{
				// Version 1 properties are written through the shared builder. The Offset element
				// name should match Constants.V0001.Offset.
				return Atomic.BuildPropertyElements(
					data,
					version: 1);
			}
			#endregion
		}
		
		/// <summary>
		/// Contains methods for creating a new instance of type <see cref="ArcOffsetToolSettings"/>, based on an XML element input.
		/// </summary>
		public static class ObjectBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the object for each version.
			/// </summary>
			private static Dictionary<int, AtomicObjectBuilderMethod<ArcOffsetToolSettings>> GetBuilders()
			{
				// The keys should mirror the element builders' keys, so every written version has
				// a reader.
				return new Dictionary<int, AtomicObjectBuilderMethod<ArcOffsetToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of object-building methods by version.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<ArcOffsetToolSettings> Builders =
				new AtomicObjectBuilderDictionary<ArcOffsetToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Creates an object of type <see cref="ArcOffsetToolSettings"/>
			/// from the specified XML element instance.
			/// </summary>
			/// <param name="element">The XML element to process.</param>
			/// <param name="errorRecord">An (optional) reference to an existing error record to be appended with any errors found when reading the XML.</param>
			/// <param name="defaultValueFunction">A reference to a method that will return a default error return value when reading the XML input has failed.</param>
			/// <param name="version">The XML serialization version to use when reading the given element.</param>
			// ReSharper disable once UnusedParameter.Global
			public static ArcOffsetToolSettings BuildObject(
				XElement element,
				int version,
				System.Func<ArcOffsetToolSettings> defaultValueFunction,
				AtomicErrorRecord errorRecord)
			{
				// The shared reader chooses the builder by version and appends any reading errors
				// to the error record.
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			#endregion
			
			#region V0001

			/// <summary>
			/// Constructs an instance of type <see cref="ArcOffsetToolSettings"/>
			/// from the specified data using the implementation defined in version 0001.
			/// </summary>
			private static ArcOffsetToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				// This reads the properties under the version 1 layout written by the element-side
				// Build0001.
				return AtomicReader.BuildObject<ArcOffsetToolSettings>(
					element,
					version: 1,
					errorRecord);
			}
			#endregion
		}
		#endregion
	}
}
