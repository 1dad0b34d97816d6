/*
 * Defines version 1 XML element names for nests, patterns, project files and materials. Several
 * local names recur across these classes, such as Name and Properties. XName.Get returns one
 * atomized instance for equal names, so those duplicates compare equal and match the same
 * elements.
 */
using System.Xml.Linq;

namespace Workflow.Data.Product
{
	public static class WorkflowNestXmlConstants
	{
		public static class V0001
		{
			public static readonly XName Name = XName.Get( "Name" );
			public static readonly XName NestId = XName.Get( "NestId" );
			public static readonly XName Properties = XName.Get( "Properties" );
		}
	}

	public static class WorkflowPatternXmlConstants
	{
		public static class V0001
		{
			public static readonly XName Name = XName.Get( "Name" );
			public static readonly XName PatternId = XName.Get( "PatternId" );
			public static readonly XName Properties = XName.Get( "Properties" );
			public static readonly XName SourceFile = XName.Get( "SourceFile" );
		}
	}

	/// <summary>
	/// Project file entries keep their pattern and nest lists under the Patterns and Nests element
	/// names.
	/// </summary>
	public static class WorkflowProjectFileXmlConstants
	{
		public static class V0001
		{
			public static readonly XName FileName = XName.Get( "FileName" );
			public static readonly XName ProductType = XName.Get( "ProductType" );
			public static readonly XName RelativePath = XName.Get( "RelativePath" );
			public static readonly XName Patterns = XName.Get("Patterns");
			public static readonly XName Nests = XName.Get("Nests");
		}
	}

	/// <summary>
	/// Files has the same local name as the file list in DestinationXmlConstants, so the two XName
	/// values are equal.
	/// </summary>
	public static class WorkflowMaterialXmlConstants
	{
		public static class V0001
		{
			public static readonly XName Name = XName.Get( "Name" );
			public static readonly XName Properties = XName.Get( "Properties" );
			public static readonly XName Files = XName.Get( "Files" );
		}
	}
}
