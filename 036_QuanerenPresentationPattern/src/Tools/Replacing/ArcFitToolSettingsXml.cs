using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Atomic = Quaneren.Core.Serialization.AtomicBuilder;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	/// <summary>
	/// Provides serialization methods and constants for instances of type <see cref="ArcFitToolSettings"/>.
	/// </summary>
	public static class ArcFitToolSettingsXml
	{
		#region Public APIs
		
		/// <summary>
		/// Contains the constant XElement/XAttribute names for expressing an instance of type <see cref="ArcFitToolSettings"/>.
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// A constant name value identifying the serialization type and version for the element.
			/// </summary>
			public static readonly XName Version = XName.Get("Version");
		}
		
		/// <summary>
		/// Contains methods for declaring an XML element instance of type <see cref="ArcFitToolSettings"/>.
		/// </summary>
		public static class ElementBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the properties for each version.
			/// </summary>
			private static Dictionary<int, AtomicElementBuilderMethod<ArcFitToolSettings>> GetBuilders()
			{
				// Each key is the number written to the Version attribute. Every version ever
				// written needs an entry here so that older output can still be read.
				return new Dictionary<int, AtomicElementBuilderMethod<ArcFitToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of element-building methods by version.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<ArcFitToolSettings> Builders =
				new AtomicElementBuilderDictionary<ArcFitToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Declares an XML element of type <see cref="ArcFitToolSettings"/>,
			/// with the specified XML name node and specified serialization version.
			/// </summary>
			/// <param name="name">An XName instance containing the XML element name.</param>
			/// <param name="data">An object instance containing the details of the declared element.</param>
			/// <param name="version">The target serialization version to use when declaring the specified XML element.</param>
			public static XElement BuildElement(
				XName name,
				ArcFitToolSettings data,
				int version)
			{
				// An unregistered version falls back to the last entry the dictionary enumerates.
				// With only key 1, any request resolves to 1.
				var resolvedVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
				// The attribute holds the resolved version, so a reader sees the layout actually
				// used, not the one asked for.
				var resolvedAttribute = new XAttribute(Constants.Version, resolvedVersion);
				var builder = Builders[resolvedVersion];

				// The version attribute comes first, followed by the child elements the chosen
				// builder yields.
				return new XElement(name, resolvedAttribute, builder(data));
			}
			#endregion
			
			#region V0001
			
			/// <summary>
			/// Constructs the child element collection for the specified data
			/// with the implementation defined in version 0001.
			/// </summary>
			private static IEnumerable<XElement> Build0001(ArcFitToolSettings data)
			{
				// The shared atomic builder writes this type's properties under version 1. This
				// type defines no V0001 name constants of its own.
				return Atomic.BuildPropertyElements(
					data,
					version: 1);
			}
			#endregion
		}
		
		/// <summary>
		/// Contains methods for creating a new instance of type <see cref="ArcFitToolSettings"/>, based on an XML element input.
		/// </summary>
		public static class ObjectBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the object for each version.
			/// </summary>
			private static Dictionary<int, AtomicObjectBuilderMethod<ArcFitToolSettings>> GetBuilders()
			{
				// The keys should mirror the element builders' keys, so that everything written
				// can be read back.
				return new Dictionary<int, AtomicObjectBuilderMethod<ArcFitToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of object-building methods by version.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<ArcFitToolSettings> Builders =
				new AtomicObjectBuilderDictionary<ArcFitToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Creates an object of type <see cref="ArcFitToolSettings"/>
			/// from the specified XML element instance.
			/// </summary>
			/// <param name="element">The XML element to process.</param>
			/// <param name="errorRecord">An (optional) reference to an existing error record to be appended with any errors found when reading the XML.</param>
			/// <param name="defaultValueFunction">A reference to a method that will return a default error return value when reading the XML input has failed.</param>
			/// <param name="version">The XML serialization version to use when reading the given element.</param>
			// ReSharper disable once UnusedParameter.Global
			public static ArcFitToolSettings BuildObject(
				XElement element,
				int version,
				System.Func<ArcFitToolSettings> defaultValueFunction,
				AtomicErrorRecord errorRecord)
			{
				// The shared reader selects the builder for the given version and appends any
				// reading errors to the error record.
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			#endregion
			
			#region V0001

			/// <summary>
			/// Constructs an instance of type <see cref="ArcFitToolSettings"/>
			/// from the specified data using the implementation defined in version 0001.
			/// </summary>
			private static ArcFitToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				// This reads the properties under the version 1 layout, matching Build0001 on the
				// element side.
				return AtomicReader.BuildObject<ArcFitToolSettings>(
					element,
					version: 1,
					errorRecord);
			}
			#endregion
		}
		#endregion
	}
}
