using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.Plotting.Sorting.Extensions;

namespace Quaneren.Core.Plotting.Sorting.Collections
{ 
	[CollectionDataContract(Namespace = "http://quaneren.com/xml/plotting")]
	public class ToolPriorityList : PriorityList
	{
		/// <summary>
		/// Filters to Tool items. Breaks and other items stay in the list but are not returned
		/// here.
		/// </summary>
		public IEnumerable<Tool> Tools => this.OfType<Tool>();

		/// <inheritdoc />
		/// @summary Gets or sets the specified item <see cref="ToolPriorityList.this[int] As ProcessListItem"/>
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
		/// Creates a new <see cref="ToolPriorityList"/>
		protected ToolPriorityList()
		{
		}

		/// <summary>
		/// Creates a new <see cref="ToolPriorityList"/> and validates list elements according
		/// to strict tool priority list rules.
		/// </summary>
		/// <param name="priorityList"></param>
		public ToolPriorityList(IEnumerable<ProcessListItem> priorityList)
			: base(ValidateToolPriorityList(priorityList))
		{
		}

		/// <summary>
		/// Creates a new <see cref="ToolPriorityList"/> without applying tool priority list rules.
		/// </summary>
		/// <param name="priorityList"></param>
		/// <param name="isLoose">Not used.</param>
		public ToolPriorityList(IEnumerable<ProcessListItem> priorityList, bool isLoose)
			: base(priorityList)
		{
		}

		public ToolPriorityList(params ProcessListItem[] list)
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
			// Materializing here makes the returned sequence stable for the base constructor.
			var argumentList = ValidatePriorityList(priorityList).ToList();
			foreach(var element in argumentList)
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
			if (priorityElement is ProcessTypeProcessListItem)
				throw new ArgumentException("Process types not allowed in tool priority list.");

			var asBreak = priorityElement as Break;


			// Breaks whose sorting options enforce inside-out cycle optimization are refused in
			// tool lists.
			if (asBreak != null && 
				asBreak.SortingOptions.CycleOptimization == CycleOptimization.EnforceInsideOut)
				throw new InvalidOperationException("Breaks with inside-out ordering not allowed in tool priority list.");
		}

		public new void Add(ProcessListItem element)
		{
			ValidateToolPriorityElement(element);
			base.Add(element);
		}

		public new void AddRange(IEnumerable<ProcessListItem> collection)
	    {
		    // Passes the de-duplicated, validated copy so the list stays free of repeated
		    // references.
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
