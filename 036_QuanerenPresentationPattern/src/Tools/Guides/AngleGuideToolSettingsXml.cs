using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Atomic = Quaneren.Core.Serialization.AtomicBuilder;

namespace Quaneren.Presentation.Pattern.Tools.Guides
{
	/// <summary>
	/// Provides serialization methods and constants for instances of type <see cref="AngleGuideToolSettings"/>.
	/// </summary>
	public static class AngleGuideToolSettingsXml
	{
		#region Public APIs
		
		/// <summary>
		/// Contains methods for declaring an XML element instance of type <see cref="AngleGuideToolSettings"/>.
		/// </summary>
		public static class ElementBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the properties for each version.
			/// </summary>
			private static Dictionary<int, AtomicElementBuilderMethod<AngleGuideToolSettings>> GetBuilders()
			{
				// Each key is the version passed to the shared element builder. Old entries stay
				// when new versions are added.
				return new Dictionary<int, AtomicElementBuilderMethod<AngleGuideToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of element-building methods by version.
			/// </summary>
			private static readonly AtomicElementBuilderDictionary<AngleGuideToolSettings> Builders =
				new AtomicElementBuilderDictionary<AngleGuideToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Declares an XML element of type <see cref="AngleGuideToolSettings"/>,
			/// with the specified XML name node and specified serialization version.
			/// </summary>
			/// <param name="name">An XName instance containing the XML element name.</param>
			/// <param name="data">An object instance containing the details of the declared element.</param>
			/// <param name="version">The target serialization version to use when declaring the specified XML element.</param>
			public static XElement BuildElement(
				XName name,
				AngleGuideToolSettings data,
				int version)
			{
				// Version resolution and the version attribute are left to the shared builder.
				// This type declares no Version name constant of its own.
				return Atomic.BuildElement(Builders, name, data, version);
			}
			#endregion
			
			#region V0001
			
			/// <summary>
			/// Constructs the child element collection for the specified data
			/// with the implementation defined in version 0001.
			/// </summary>
			private static IEnumerable<XElement> Build0001(AngleGuideToolSettings data)
			{
				// The Angle property is written through the shared builder under version 1. Its
				// element name should match Constants.V0001.Angle.
				return Atomic.BuildPropertyElements(
					data,
					version: 1);
			}
			#endregion
		}
		
		/// <summary>
		/// Contains methods for creating a new instance of type <see cref="AngleGuideToolSettings"/>, based on an XML element input.
		/// </summary>
		public static class ObjectBuilder
		{
			#region Private APIs
			
			/// <summary>
			/// Contains the mapping of state objects to methods that build the object for each version.
			/// </summary>
			private static Dictionary<int, AtomicObjectBuilderMethod<AngleGuideToolSettings>> GetBuilders()
			{
				// The keys should mirror the element builders' keys, so every written version has
				// a reader.
				return new Dictionary<int, AtomicObjectBuilderMethod<AngleGuideToolSettings>>
				{
					// V0001
					{ 1, Build0001 }
				};
			}

			/// <summary>
			/// Stores a dictionary of object-building methods by version.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary<AngleGuideToolSettings> Builders =
				new AtomicObjectBuilderDictionary<AngleGuideToolSettings>(GetBuilders());
			#endregion
			
			#region Public APIs
			
			/// <summary>
			/// Creates an object of type <see cref="AngleGuideToolSettings"/>
			/// from the specified XML element instance.
			/// </summary>
			/// <param name="element">The XML element to process.</param>
			/// <param name="errorRecord">An (optional) reference to an existing error record to be appended with any errors found when reading the XML.</param>
			/// <param name="defaultValueFunction">A reference to a method that will return a default error return value when reading the XML input has failed.</param>
			/// <param name="version">The XML serialization version to use when reading the given element.</param>
			// ReSharper disable once UnusedParameter.Global
			public static AngleGuideToolSettings BuildObject(
				XElement element,
				int version,
				System.Func<AngleGuideToolSettings> defaultValueFunction,
				AtomicErrorRecord errorRecord)
			{
				// The shared reader selects the builder by version and appends any reading errors
				// to the error record.
				return AtomicReader.BuildObject(Builders, element, version, errorRecord);
			}

			#endregion
			
			#region V0001

			/// <summary>
			/// Constructs an instance of type <see cref="AngleGuideToolSettings"/>
			/// from the specified data using the implementation defined in version 0001.
			/// </summary>
			private static AngleGuideToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
			{
				// This reads the version 1 layout, whose element name is listed in Constants.V0001
				// below.
				return AtomicReader.BuildObject<AngleGuideToolSettings>(
					element,
					version: 1,
					errorRecord);
			}
			#endregion
		}
		
		/// <summary>
		/// Contains the constant XElement/XAttribute names for expressing an instance of type <see cref="AngleGuideToolSettings"/>.
		/// </summary>
		public static class Constants
		{
			#region V0001
			
			/// <summary>
			/// Contains the constant XElement/XAttribute names for elements introduced in version 0001.
			/// </summary>
			public static class V0001
			{
				/// <summary>
				/// A constant name value identifying an XElement containing an instance of type <see cref="double"/>,
				/// found in the property <see cref="AngleGuideToolSettings.Angle"/>.
				/// </summary>
				public static readonly XName Angle = XName.Get("Angle");
			}
			#endregion
		}
		#endregion
	}
}
