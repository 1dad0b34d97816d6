using Quaneren.Core;
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Workflow.Data.Product.Properties
{
	/// <summary>
	/// Provides XML names for the text replacement property.
	/// </summary>
	public static class WorkflowTextReplacementPropertyXmlConstants
	{
		public static class V0001
		{
			/// <summary>
			/// Version 1 element name for the custom replacement tag.
			/// </summary>
			public static readonly XName CustomReplacementTag = XName.Get("CustomReplacementTag");
		}
	}

	/// <summary>
	/// Provides XML serialization for WorkflowProductTemplatesVariable.
	/// </summary>
	public static class WorkflowProductTemplatesVariableXml
	{
		public static class Constants
		{
			public static class V0001
			{
				public static readonly XName ValueType = XName.Get("ValueType");
			}
		}

		public static class ObjectBuilder
		{
			#region Private methods

			/// <summary>
			/// Keys are format versions and values read that version. A new version needs an entry
			/// here and a matching one in ElementBuilder.
			/// </summary>
			private static Dictionary< int, AtomicObjectBuilderMethod< WorkflowProductTemplatesVariable > > GetBuilders() =>
				new Dictionary< int, AtomicObjectBuilderMethod< WorkflowProductTemplatesVariable > >{
					{ 1, Build0001 },
				};

			/// <summary>
			/// Built once when the type is initialized and shared by all calls.
			/// </summary>
			private static readonly AtomicObjectBuilderDictionary< WorkflowProductTemplatesVariable > Builders = new AtomicObjectBuilderDictionary< WorkflowProductTemplatesVariable >(
				GetBuilders() );
			#endregion

			/// <summary>
			/// Builds a <see cref="WorkflowProductTemplatesVariable"/> instance from an <c>XElement</c>.
			/// </summary>
			/// <param name="element">The <c>XElement</c> containing the serialized data.</param>
			/// <param name="version">The valid version of the XML serialization.</param>
			/// <param name="defaultValue">The default value.</param>
			/// <param name="errorRecord">Any errors detected during de-serialization are added to this record.</param>
			/// <returns>The built instance.</returns>
			public static WorkflowProductTemplatesVariable BuildObject( XElement element, int version, WorkflowProductTemplatesVariable defaultValue,
																	   AtomicErrorRecord errorRecord ) =>
				AtomicReader.BuildObject( Builders, element, version, errorRecord );

			/// <summary>
			/// Reads the properties generically, always with version 1.
			/// </summary>
			private static WorkflowProductTemplatesVariable Build0001( XElement element, AtomicErrorRecord errorRecord ) =>
				AtomicReader.BuildObject< WorkflowProductTemplatesVariable >( element, 1, errorRecord );
		}

		public class ElementBuilder
		{
			#region Private methods

			/// <summary>
			/// Keys must stay in step with ObjectBuilder, so that every version that can be written
			/// can also be read.
			/// </summary>
			private static Dictionary< int, AtomicElementBuilderMethod< WorkflowProductTemplatesVariable > > GetBuilders() =>
				new Dictionary< int, AtomicElementBuilderMethod< WorkflowProductTemplatesVariable > >{
					{ 1, Build0001 },
				};

			/// <summary>
			/// Internal, so other serializers in the assembly can use the same version table.
			/// </summary>
			internal static readonly AtomicElementBuilderDictionary< WorkflowProductTemplatesVariable > Builders = new AtomicElementBuilderDictionary< WorkflowProductTemplatesVariable >(
				GetBuilders() );
			#endregion

			/// <summary>
			/// Builds a XML serialization of a <see cref="WorkflowProductTemplatesVariable"/>.
			/// </summary>
			/// <param name="data">The instance to be serialized.</param>
			/// <param name="name">The element name.</param>
			/// <param name="version">The valid version of the construction.</param>
			/// <returns>The XML serialization.</returns>
			public static XElement BuildElement( XName name, WorkflowProductTemplatesVariable data, int version ) =>
				AtomicBuilder.BuildElement( Builders, name, data, version );

			/// <summary>
			/// Writes the property elements for version 1 and must mirror what Build0001 in
			/// ObjectBuilder reads.
			/// </summary>
			private static IEnumerable< XElement > Build0001( WorkflowProductTemplatesVariable data ) =>
				AtomicBuilder.BuildPropertyElements< WorkflowProductTemplatesVariable >( data, 1 );
		}
	}

	/// <summary>
	/// Provides XML serialization for WorkflowPS8Property.
	/// </summary>
	public static class WorkflowPS8PropertyXmlConstants
	{
		public static class V0001
		{
			/// <summary>
			/// Version 1 element names for WorkflowPS8Property.
			/// </summary>
			public static readonly XName Name = XName.Get("Name"); 
			public static readonly XName Column = XName.Get("Column"); 
			public static readonly XName Value = XName.Get("Value"); 
			public static readonly XName ReadFromOrder = XName.Get( "ReadFromOrder" );
		}
	}
}
