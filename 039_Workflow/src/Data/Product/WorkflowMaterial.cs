/*
 * Holds one material of a workflow product: a name, a list of properties and a list of project
 * files, plus plain settable values such as quantity, order id and bin. The static constructor
 * registers three version-1 serialization elements, one per private field, each pairing an XML
 * name from V0001 with a reader and a builder. The file list reuses
 * WorkflowProjectFileXmlReader.BuildList and WorkflowProjectFileXmlBuilder.BuildList. Patterns
 * gathers the patterns of every file on demand.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Serialization;
using Workflow.Data.Product.Properties;
using static Workflow.Data.Product.WorkflowMaterialXmlConstants;
using static Workflow.Data.Product.Properties.WorkflowPropertyXmlBuilder;
using static Workflow.Data.Product.Properties.WorkflowPropertyXmlReader;

namespace Workflow.Data.Product
{
	[Obfuscation(Exclude = true)]
	public class WorkflowMaterial
	{
		public static readonly AtomicElement<string> NameElement;
		public static readonly AtomicElement<List<WorkflowProperty>> PropertiesElement;
		public static readonly AtomicElement<List<WorkflowProjectFile>> FilesElement;

		private readonly string _name;
		private readonly List<WorkflowProperty> _properties;
		private readonly List<WorkflowProjectFile> _files;
		
		/// <summary>
		/// Leaves _name null, even though NameElement's default is an empty string; both lists
		/// start empty.
		/// </summary>
		public WorkflowMaterial()
		{
			_properties = new List<WorkflowProperty>();
			_files = new List<WorkflowProjectFile>();
		}

		/// <summary>
		/// Copies both sequences into new lists, so later changes to the caller's sequences don't
		/// reach this material; a null sequence makes the List constructor throw.
		/// </summary>
		public WorkflowMaterial(string name, IEnumerable<WorkflowProperty> properties, IEnumerable<WorkflowProjectFile> files)
		{
			_name = name;
			_properties = new List<WorkflowProperty>(properties);
			_files = new List<WorkflowProjectFile>(files);
		}

		static WorkflowMaterial()
		{
			// Each element's first argument spells out the private field it stands for, so keep
			// that string in step if the field is renamed.
			NameElement = new AtomicElement<string>("_name", "",
				new AtomicVersion<string>(1, V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

			PropertiesElement = new AtomicElement<List<WorkflowProperty>>("_properties", () => new List<WorkflowProperty>(),
				new AtomicVersion<List<WorkflowProperty>>(1, V0001.Properties, ReadAsList, BuildList));

			FilesElement = new AtomicElement<List<WorkflowProjectFile>>("_files", () => new List<WorkflowProjectFile>(),
				new AtomicVersion<List<WorkflowProjectFile>>(1, V0001.Files, WorkflowProjectFileXmlReader.BuildList, WorkflowProjectFileXmlBuilder.BuildList));
		}


		public MaterialTemplate MaterialTemplate { get; set; }
		public string ProductId { get; set; }
		public string ProductName { get; set; }
		public ProductType ProductType { get; set; }
		public int Quantity { get; set; }
		public string OrderId { get; set; }
		public string Bin { get; set; }

		public string Name => _name;
		/// <summary>
		/// Properties and Files hand out the internal lists themselves, so edits made through them
		/// change this material.
		/// </summary>
		public List<WorkflowProperty> Properties => _properties;
		public List<WorkflowProjectFile> Files => _files;

		public List<WorkflowPattern> Patterns
		{
			get
			{
				// Builds a new list on every call, in file order: files holding 2 and 3 patterns
				// give 5, with the first file's two first. Adding to the result leaves the files
				// unchanged.
				var patterns = new List<WorkflowPattern>();
				foreach (var workflowProjectFile in Files)
					patterns.AddRange(workflowProjectFile.Patterns);
				return patterns;
			}
		}
	}
}
