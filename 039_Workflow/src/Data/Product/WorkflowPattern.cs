/*
 * Describes one pattern taken from a workflow project file: its name, persistent id, properties,
 * the file it came from and, optionally, the live Pattern object. The static constructor registers
 * four of these values as version-1 serialization elements; the live Pattern gets none. Name and
 * id are fixed at construction, either given directly or copied from a Pattern, while SourceFile
 * and Pattern can be set later.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using static Quaneren.Core.Serialization.AtomicReader;
using static Workflow.Data.Product.Properties.WorkflowPropertyXmlBuilder;
using static Workflow.Data.Product.Properties.WorkflowPropertyXmlReader;
using static Workflow.Data.Product.WorkflowPatternXmlConstants;
using Workflow.Data.Product.Properties;

namespace Workflow.Data.Product
{
	/// <summary>
	/// Represents to a pattern from a file loaded in workflow.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class WorkflowPattern
	{
		public static readonly AtomicElement<string> NameElement;
		public static readonly AtomicElement<Guid> PatternIdElement;
		public static readonly AtomicElement<List<WorkflowProperty>> PropertiesElement;
		public static readonly AtomicElement<string> SourceFileElement;

		private readonly string _patternName;
		private readonly Guid _patternId;
		private readonly List<WorkflowProperty> _properties;

		/// <summary>
		/// Represents the file the pattern was loaded from. Only set for custom data.
		/// </summary>
		private string _sourceFile;

		/// <summary>
		/// Represents an actual pattern loaded from a file. Can be null for custom data which is not loaded from a file.
		/// </summary>
		private Pattern _pattern;

		/// <inheritdoc />
		static WorkflowPattern()
		{
			NameElement = new AtomicElement<string>("_patternName", "",
				new AtomicVersion<string>(1, V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

			// This default comes from a factory that yields a fresh Guid on each call, whereas the
			// name and source-file defaults are fixed empty strings.
			PatternIdElement = new AtomicElement<Guid>("_patternId", () => Guid.NewGuid(),
				new AtomicVersion<Guid>(1, V0001.PatternId, ReadAsGuid, AtomicBuilder.BuildAsIs));

			PropertiesElement = new AtomicElement<List<WorkflowProperty>>("_properties", () => new List<WorkflowProperty>(),
				new AtomicVersion<List<WorkflowProperty>>(1, V0001.Properties, ReadAsList, BuildList));

			SourceFileElement = new AtomicElement<string>("_sourceFile", "",
				new AtomicVersion<string>(1, V0001.SourceFile, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		}

		/// <inheritdoc />
		public WorkflowPattern()
		{
			// Name and source file stay null and the id stays Guid.Empty.
			_properties = new List<WorkflowProperty>();
		}

		/// <inheritdoc />
		public WorkflowPattern(string patternName, Guid patternId, IEnumerable<WorkflowProperty> properties)
		{
			_patternName = patternName;
			_patternId = patternId;
			// Copies properties into a new list; a null sequence makes the List constructor throw.
			_properties = new List<WorkflowProperty>(properties);
		}

		/// <inheritdoc />
		public WorkflowPattern(Pattern pattern, IEnumerable<WorkflowProperty> properties)
		{
			_pattern = pattern;
			// A null pattern gives an empty name and Guid.Empty. Otherwise the name and
			// PersistentId are copied once, so later changes to the Pattern aren't reflected here.
			_patternName = _pattern == null ? "" : _pattern.Name;
			_patternId = _pattern == null ? Guid.Empty : pattern.PersistentId;
			_properties = new List<WorkflowProperty>(properties);
		}


		public string Name => _patternName;

		public Guid PatternId => _patternId;

		/// <summary>
		/// Returns the internal list, so edits change this pattern's properties.
		/// </summary>
		public List<WorkflowProperty> Properties => _properties;

		public string SourceFile
		{
			get => _sourceFile;
			set => _sourceFile = value;
		}

		public Pattern Pattern
		{
			get => _pattern;
			set => _pattern = value;
		}
	}
}
