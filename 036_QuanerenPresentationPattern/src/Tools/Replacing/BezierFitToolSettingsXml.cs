using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Atomic = Quaneren.Core.Serialization.AtomicBuilder;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	/// <summary>
	/// Provides serialization methods and constants for instances of type <see cref="BezierFitToolSettings"/>.
	/// </summary>
	public static class BezierFitToolSettingsXml
	{
		#region Public APIs
		
		/// <summary>
		/// Contains the constant XElement/XAttribute names for expressing an instance of type <see cref="BezierFitToolSettings"/>.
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
				/// found in the property <see cref="BezierFitToolSettings.Tolerance"/>.
				/// </summary>
				public static readonly XName Tolerance = XName.Get("Tolerance");
			}
		}
		
		/// <summary>
		/// Contains methods for declaring an XML element instance of type <see cref="BezierFitToolSettings"/>.
		/// </summary>
		public static class ElementBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the properties for each version.
			/// </summary>
			private static Dictionary<int, AtomicElementBuilderMethod<BezierFitToolSettings>> GetBuilders()
			{
				// Each key is the number written to the Version attribute, so every version ever
				// written needs an entry here for older output to stay readable with its matching
				// builder. A new format is added under a new key; existing entries are not
				// renumbered.
				return new Dictionary<int, AtomicElementBuilderMethod<BezierFitToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of element-building methods by version.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<BezierFitToolSettings> Builders =
				new AtomicElementBuilderDictionary<BezierFitToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Declares an XML element of type <see cref="BezierFitToolSettings"/>,
			/// with the specified XML name node and specified serialization version.
			/// </summary>
			/// <param name="name">An XName instance containing the XML element name.</param>
			/// <param name="data">An object instance containing the details of the declared element.</param>
			/// <param name="version">The target serialization version to use when declaring the specified XML element.</param>
			public static XElement BuildElement(
				XName name,
				BezierFitToolSettings data,
				int version)
			{
				// A version with no builder does not throw. It falls back to the last entry the
				// dictionary enumerates. With only key 1 registered, asking for version 5 writes
				// Version="1".
				var resolvedVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
				// The attribute records the version actually used, not the one asked for, so a
				// reader can pick the matching object builder.
				var resolvedAttribute = new XAttribute(Constants.Version, resolvedVersion);
				// The indexer cannot miss here, because the resolved version is either a checked
				// key or a key taken from the dictionary itself.
				var builder = Builders[resolvedVersion];

				// The version attribute comes first, followed by the child elements the chosen
				// builder produces for the data.
				return new XElement(name, resolvedAttribute, builder(data));
			}
			#endregion
			
			#region V0001
			
			/// <summary>
			/// Constructs the child element collection for the specified data
			/// with the implementation defined in version 0001.
			/// </summary>
			private static IEnumerable<XElement> Build0001(BezierFitToolSettings data)
			{
				// The property elements come from the shared atomic builder with version 1. Their
				// names need to match the V0001 constants for this type.
				return Atomic.BuildPropertyElements(
					data,
					version: 1);
			}
			#endregion
		}
		
		/// <summary>
		/// Contains methods for creating a new instance of type <see cref="BezierFitToolSettings"/>, based on an XML element input.
		/// </summary>
		public static class ObjectBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the object for each version.
			/// </summary>
			private static Dictionary<int, AtomicObjectBuilderMethod<BezierFitToolSettings>> GetBuilders()
			{
				// The keys should mirror the element builders' keys, so that every version this
				// class can write can also be read back.
				return new Dictionary<int, AtomicObjectBuilderMethod<BezierFitToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of object-building methods by version.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<BezierFitToolSettings> Builders =
				new AtomicObjectBuilderDictionary<BezierFitToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Creates an object of type <see cref="BezierFitToolSettings"/>
			/// from the specified XML element instance.
			/// </summary>
			/// <param name="element">The XML element to process.</param>
			/// <param name="errorRecord">An (optional) reference to an existing error record to be appended with any errors found when reading the XML.</param>
			/// <param name="defaultValueFunction">A reference to a method that will return a default error return value when reading the XML input has failed.</param>
			/// <param name="version">The XML serialization version to use when reading the given element.</param>
			// ReSharper disable once UnusedParameter.Global
			public static BezierFitToolSettings BuildObject(
				XElement element,
				int version,
				System.Func<BezierFitToolSettings> defaultValueFunction,
				AtomicErrorRecord errorRecord)
			{
				// The choice of builder for the requested version is left to the shared reader,
				// which also records problems into the given error record.
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			#endregion
			
			#region V0001

			/// <summary>
			/// Constructs an instance of type <see cref="BezierFitToolSettings"/>
			/// from the specified data using the implementation defined in version 0001.
			/// </summary>
			private static BezierFitToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				// This reads the properties back under the version 1 layout, the same one
				// Build0001 on the element side writes.
				return AtomicReader.BuildObject<BezierFitToolSettings>(
					element,
					version: 1,
					errorRecord);
			}
			#endregion
		}
		#endregion
	}
}
