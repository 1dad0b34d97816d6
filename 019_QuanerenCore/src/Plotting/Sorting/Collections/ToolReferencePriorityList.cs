using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.Plotting.Sorting.Extensions;

namespace Quaneren.Core.Plotting.Sorting.Collections
{
	/// <summary>
	/// The data-contract namespace is part of the serialized format. Changing it breaks loading of
	/// files saved earlier.
	/// </summary>
	[CollectionDataContract(Namespace = "http://quaneren.com/xml/plotting")]
	public class ToolReferencePriorityList : PriorityList
	{
		public IEnumerable<ToolReference> ToolReferences => this.OfType<ToolReference>();

		/// <inheritdoc />
		/// @summary Gets or sets the specified item <see cref="ToolReferencePriorityList.this[int] As ProcessListItem"/>
		public new ProcessListItem this[int index]
		{
			get { return base[index]; }
			set
			{
				ValidateToolPriorityElement(value);
				base[index] = value;
			}
		}

		/// <inheritdoc />
		/// Creates a new <see cref="ToolReferencePriorityList"/>
		protected ToolReferencePriorityList()
		{
		}

		/// <summary>
		/// Creates a new <see cref="ToolReferencePriorityList"/> and validates list elements according
		/// to strict tool priority list rules.
		/// </summary>
		/// <param name="priorityList"></param>
		public ToolReferencePriorityList(IEnumerable<ProcessListItem> priorityList)
			: base(ValidateToolPriorityList(priorityList))
		{
		}

		/// <summary>
		/// Creates a new <see cref="ToolReferencePriorityList"/> without applying tool priority list rules.
		/// </summary>
		/// <param name="priorityList"></param>
		/// <param name="isLoose">Not used.</param>
		public ToolReferencePriorityList(IEnumerable<ProcessListItem> priorityList, Boolean isLoose)
			: base(priorityList)
		{
		}

		public ToolReferencePriorityList(params ProcessListItem[] list)
			: this(list.AsEnumerable())
		{
		}

		/// <summary>
		/// Validate the provided elements to ensure that the priority list has only
		/// <see cref="Tools"/> and <see cref="Break"/>s, and adheres to constraints required by a <see cref="Tools"/>.
		/// </summary>
		/// <param name="priorityList">The priority list.  <see cref="ValidateToolPriorityElement"/></param>
		/// <returns>The validated elements<see cref="ProcessListItem"/></returns>
		protected static IEnumerable<ProcessListItem> ValidateToolPriorityList(
			IEnumerable<ProcessListItem> priorityList)
		{
			// Nulls and duplicate references are removed before the tool rules run. The
			// materialized copy is returned, so later enumeration does not repeat that work.
			var argumentList = ValidatePriorityList(priorityList).ToList();
			foreach (var element in argumentList)
			{
				ValidateToolPriorityElement(element);
			}

			return argumentList;
		}

		/// <summary>
		/// Validate the supplied element to ensure that the priority list has only tools,
		/// and adheres to constraints required by a tool.
		/// </summary>
		/// <param name="priorityElement">The processes to validate</param>
		/// <inheritdoc ctype="InvalidOperationException"/>
		protected static void ValidateToolPriorityElement(ProcessListItem priorityElement)
		{
			// Process types are rejected with ArgumentException. Breaks that enforce inside-out
			// ordering are rejected with InvalidOperationException.
			if (priorityElement is ProcessTypeProcessListItem)
				throw new ArgumentException("Process types not allowed in tool priority list.");

			var asBreak = priorityElement as Break;


			if (asBreak != null &&
				asBreak.SortingOptions.CycleOptimization == CycleOptimization.EnforceInsideOut)
				throw new InvalidOperationException("Breaks with inside-out ordering not allowed in tool priority list.");
		}

		/// <inheritdoc />
		public new void Add(ProcessListItem element)
		{
			ValidateToolPriorityElement(element);
			base.Add(element);
		}

		/// <inheritdoc />
		public new void AddRange(IEnumerable<ProcessListItem> collection)
		{
			// The validated, de-duplicated copy is added rather than the raw input.
			base.AddRange(ValidateToolPriorityList(collection));
		}

		public new void Insert(int index, ProcessListItem item)
		{
			ValidateToolPriorityElement(item);
			base.Insert(index, item);
		}

		public new void InsertRange(int index, IEnumerable<ProcessListItem> collection)
		{
			base.InsertRange(index, ValidateToolPriorityList(collection));
		}
	}
}
