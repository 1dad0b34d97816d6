using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Atomic = Quaneren.Core.Serialization.AtomicBuilder;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	/// <summary>
	/// Provides serialization methods and constants for instances of type <see cref="ConvertToBezierToolSettings"/>.
	/// </summary>
	public static class ConvertToBezierToolSettingsXml
	{
		#region Public APIs
		
		/// <summary>
		/// Contains the constant XElement/XAttribute names for expressing an instance of type <see cref="ConvertToBezierToolSettings"/>.
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// A constant name value identifying the serialization type and version for the element.
			/// </summary>
			public static readonly XName Version = XName.Get("Version");
		}
		
		/// <summary>
		/// Contains methods for declaring an XML element instance of type <see cref="ConvertToBezierToolSettings"/>.
		/// </summary>
		public static class ElementBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the properties for each version.
			/// </summary>
			private static Dictionary<int, AtomicElementBuilderMethod<ConvertToBezierToolSettings>> GetBuilders()
			{
				// Each key is the number written to the Version attribute. Existing entries stay
				// when newer versions are added.
				return new Dictionary<int, AtomicElementBuilderMethod<ConvertToBezierToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of element-building methods by version.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<ConvertToBezierToolSettings> Builders =
				new AtomicElementBuilderDictionary<ConvertToBezierToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Declares an XML element of type <see cref="ConvertToBezierToolSettings"/>,
			/// with the specified XML name node and specified serialization version.
			/// </summary>
			/// <param name="name">An XName instance containing the XML element name.</param>
			/// <param name="data">An object instance containing the details of the declared element.</param>
			/// <param name="version">The target serialization version to use when declaring the specified XML element.</param>
			public static XElement BuildElement(
				XName name,
				ConvertToBezierToolSettings data,
				int version)
			{
				// An unknown version falls back to the last entry the dictionary enumerates. With
				// only key 1 registered, the output is always Version="1".
				var resolvedVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
				// The resolved version is stored, so readers know which layout follows.
				var resolvedAttribute = new XAttribute(Constants.Version, resolvedVersion);
				var builder = Builders[resolvedVersion];

				// The version attribute comes first, followed by the generated child elements.
				return new XElement(name, resolvedAttribute, builder(data));
			}
			#endregion
			
			#region V0001
			
			/// <summary>
			/// Constructs the child element collection for the specified data
			/// with the implementation defined in version 0001.
			/// </summary>
			private static IEnumerable<XElement> Build0001(ConvertToBezierToolSettings data)
			{
				// The shared builder writes the version 1 properties. This type declares no V0001
				// name constants here.
				return Atomic.BuildPropertyElements(
					data,
					version: 1);
			}
			#endregion
		}
		
		/// <summary>
		/// Contains methods for creating a new instance of type <see cref="ConvertToBezierToolSettings"/>, based on an XML element input.
		/// </summary>
		public static class ObjectBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the object for each version.
			/// </summary>
			private static Dictionary<int, AtomicObjectBuilderMethod<ConvertToBezierToolSettings>> GetBuilders()
			{
				// The keys should mirror the element builders' keys, so that all written versions
				// are readable.
				return new Dictionary<int, AtomicObjectBuilderMethod<ConvertToBezierToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of object-building methods by version.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<ConvertToBezierToolSettings> Builders =
				new AtomicObjectBuilderDictionary<ConvertToBezierToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Creates an object of type <see cref="ConvertToBezierToolSettings"/>
			/// from the specified XML element instance.
			/// </summary>
			/// <param name="element">The XML element to process.</param>
			/// <param name="errorRecord">An (optional) reference to an existing error record to be appended with any errors found when reading the XML.</param>
			/// <param name="defaultValueFunction">A reference to a method that will return a default error return value when reading the XML input has failed.</param>
			/// <param name="version">The XML serialization version to use when reading the given element.</param>
			// ReSharper disable once UnusedParameter.Global
			public static ConvertToBezierToolSettings BuildObject(
				XElement element,
				int version,
				System.Func<ConvertToBezierToolSettings> defaultValueFunction,
				AtomicErrorRecord errorRecord)
			{
				// The shared reader dispatches on the version and appends any reading errors to
				// the error record.
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			#endregion
			
			#region V0001

			/// <summary>
			/// Constructs an instance of type <see cref="ConvertToBezierToolSettings"/>
			/// from the specified data using the implementation defined in version 0001.
			/// </summary>
			private static ConvertToBezierToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				// This reads the properties under the version 1 layout written by the element-side
				// Build0001.
				return AtomicReader.BuildObject<ConvertToBezierToolSettings>(
					element,
					version: 1,
					errorRecord);
			}
			#endregion
		}
		#endregion
	}
}
