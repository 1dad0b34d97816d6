using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Quaneren.Fugue
{
	[Serializable]
	[System.ComponentModel.DesignerCategory("code")]
	[XmlType(Namespace = "http://quaneren.com/fugue/manifest")]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "4.0.30319.1")]
	[XmlRoot(Namespace = "http://quaneren.com/fugue/manifest", IsNullable = false)]
	[System.Diagnostics.DebuggerStepThrough]
	public class Module
	{
		public string Name;
		public string DisplayName;
		public string Version;
		public string Logo;
		public Resources Resources;
		public Capability Capability;

		[XmlAttribute]
		public string Guid;

		public string EntryPoint { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = "http://quaneren.com/fugue/manifest")]
	[System.Diagnostics.DebuggerStepThrough]
	[System.ComponentModel.DesignerCategory("code")]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "4.0.30319.1")]
	public class Resources
	{
		public string Language;
	}

	[Serializable]
	[System.Diagnostics.DebuggerStepThrough]
	[XmlType(Namespace = "http://quaneren.com/fugue/manifest")]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "4.0.30319.1")]
	[System.ComponentModel.DesignerCategory("code")]
	public class Capability
	{
		public CapabilityName Name;

		[XmlArrayItem("Version", IsNullable = false)]
		public string[] Versions;
	}

	[Serializable]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "4.0.30319.1")]
	[XmlType(Namespace = "http://quaneren.com/fugue/manifest")]
	public enum CapabilityName
	{
		Pattern,
		Nesting,
		Project,
		Storage,
	}
}
