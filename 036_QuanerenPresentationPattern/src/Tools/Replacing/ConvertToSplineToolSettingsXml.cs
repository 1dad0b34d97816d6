using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Atomic = Quaneren.Core.Serialization.AtomicBuilder;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	/// <summary>
	/// Provides serialization methods and constants for instances of type <see cref="ConvertToSplineToolSettings"/>.
	/// </summary>
	public static class ConvertToSplineToolSettingsXml
	{
		#region Public APIs
		
		/// <summary>
		/// Contains the constant XElement/XAttribute names for expressing an instance of type <see cref="ConvertToSplineToolSettings"/>.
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
				/// found in the property <see cref="ConvertToSplineToolSettings.Tolerance"/>.
				/// </summary>
				public static readonly XName Tolerance = XName.Get("Tolerance");
			}
		}
		
		/// <summary>
		/// Contains methods for declaring an XML element instance of type <see cref="ConvertToSplineToolSettings"/>.
		/// </summary>
		public static class ElementBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the properties for each version.
			/// </summary>
			private static Dictionary<int, AtomicElementBuilderMethod<ConvertToSplineToolSettings>> GetBuilders()
			{
				// Each key is the number written to the Version attribute. Old entries are kept so
				// older output still loads.
				return new Dictionary<int, AtomicElementBuilderMethod<ConvertToSplineToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of element-building methods by version.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<ConvertToSplineToolSettings> Builders =
				new AtomicElementBuilderDictionary<ConvertToSplineToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Declares an XML element of type <see cref="ConvertToSplineToolSettings"/>,
			/// with the specified XML name node and specified serialization version.
			/// </summary>
			/// <param name="name">An XName instance containing the XML element name.</param>
			/// <param name="data">An object instance containing the details of the declared element.</param>
			/// <param name="version">The target serialization version to use when declaring the specified XML element.</param>
			public static XElement BuildElement(
				XName name,
				ConvertToSplineToolSettings data,
				int version)
			{
				// A version with no builder falls back to the last entry the dictionary
				// enumerates. For example, a request for 2 writes Version="1" while only key 1
				// exists.
				var resolvedVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
				// The attribute records the version actually used, which lets the reader select
				// the matching builder.
				var resolvedAttribute = new XAttribute(Constants.Version, resolvedVersion);
				// The indexer cannot miss, because the key was either checked or taken from the
				// dictionary itself.
				var builder = Builders[resolvedVersion];

				// The version attribute is followed by the child elements built for the data.
				return new XElement(name, resolvedAttribute, builder(data));
			}
			#endregion
			
			#region V0001
			
			/// <summary>
			/// Constructs the child element collection for the specified data
			/// with the implementation defined in version 0001.
			/// </summary>
			private static IEnumerable<XElement> Build0001(ConvertToSplineToolSettings data)
			{
				// Version 1 properties come from the shared builder. The Tolerance element should
				// match Constants.V0001.Tolerance.
				return Atomic.BuildPropertyElements(
					data,
					version: 1);
			}
			#endregion
		}
		
		/// <summary>
		/// Contains methods for creating a new instance of type <see cref="ConvertToSplineToolSettings"/>, based on an XML element input.
		/// </summary>
		public static class ObjectBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the object for each version.
			/// </summary>
			private static Dictionary<int, AtomicObjectBuilderMethod<ConvertToSplineToolSettings>> GetBuilders()
			{
				// The keys should mirror the element builders' keys, so each version written here
				// can be read back.
				return new Dictionary<int, AtomicObjectBuilderMethod<ConvertToSplineToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of object-building methods by version.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<ConvertToSplineToolSettings> Builders =
				new AtomicObjectBuilderDictionary<ConvertToSplineToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Creates an object of type <see cref="ConvertToSplineToolSettings"/>
			/// from the specified XML element instance.
			/// </summary>
			/// <param name="element">The XML element to process.</param>
			/// <param name="errorRecord">An (optional) reference to an existing error record to be appended with any errors found when reading the XML.</param>
			/// <param name="defaultValueFunction">A reference to a method that will return a default error return value when reading the XML input has failed.</param>
			/// <param name="version">The XML serialization version to use when reading the given element.</param>
			// ReSharper disable once UnusedParameter.Global
			public static ConvertToSplineToolSettings BuildObject(
				XElement element,
				int version,
				System.Func<ConvertToSplineToolSettings> defaultValueFunction,
				AtomicErrorRecord errorRecord)
			{
				// The shared reader picks the builder for the version and appends any reading
				// errors to the error record.
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			#endregion
			
			#region V0001

			/// <summary>
			/// Constructs an instance of type <see cref="ConvertToSplineToolSettings"/>
			/// from the specified data using the implementation defined in version 0001.
			/// </summary>
			private static ConvertToSplineToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				// This reads the properties under the version 1 layout that the element-side
				// Build0001 writes.
				return AtomicReader.BuildObject<ConvertToSplineToolSettings>(
					element,
					version: 1,
					errorRecord);
			}
			#endregion
		}
		#endregion
	}
}
