using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Plotting.Sorting.Extensions;

namespace Quaneren.Core.Plotting.Sorting.Collections
{
	/// <summary>
	/// An abstract prioritized list of process types.
	/// </summary>
	/// <remarks>
	/// This is used to denote the preferential order in which processes are plotted or become active. Each process
	/// type must be listed in the order of preference; processes higher up on the list will be preferred.
	/// </remarks>
	public abstract class PriorityList : ProcessList
	{
		
		/// <summary>
		/// Gets or sets the specified element <see cref="PriorityList"/>
		/// </summary>
		/// <param name="index">The element to access</param>
		public new ProcessListItem this[int index]
		{
			// Setting an item through this indexer rejects null. Indexing through a List reference
			// skips the check.
			get { return base[index]; }
			set
			{
				ValidatePriorityElement(value);
				base[index] = value;
			}
		}

		/// <inheritdoc />
		/// <summary>
		/// Creates a new <see cref="PriorityList"/>
		/// </summary>
		protected PriorityList()
		{
		}

		/// <summary>
		/// Creates a new <see cref="PriorityList"/> 
		/// </summary>
		/// <param name="priorityList">The priority list</param>
		public PriorityList(IEnumerable<ProcessListItem> priorityList)
			: base(ValidatePriorityList(priorityList))
		{
		}

		/// <summary>
		/// Creates a new <see cref="PriorityList"/>
		/// </summary>
		/// <param name="list">The priority list</param>
		public PriorityList(params ProcessListItem[] list)
			: this(ValidatePriorityList(list))
		{
		}

		/// <summary>
		/// Validate the supplied elements to ensure that the priority list has only prioritized
		/// processes, tools, process types, etc.
		/// </summary>
		/// <param name="priorityList">The processes to validate</param>
		/// <returns>The validated elements</returns>
		protected static IEnumerable<ProcessListItem> ValidatePriorityList(
			IEnumerable<ProcessListItem> priorityList)
		{
			// The input is copied once, so a single-pass sequence is read only once here.
			var argumentList = priorityList.ToList();
			foreach (var element in argumentList)
			{
				ValidatePriorityElement(element);
			}

			// Distinct uses the default equality of the items, so duplicates are dropped from the
			// result. Callers that ignore the returned value still keep the duplicates.
			return argumentList.Distinct();
		}

		/// <summary>
		/// Validate the supplied element to ensure that the priority list has only prioritized
		/// processes, tools, process types, etc.
		/// </summary>
		/// <param name="priorityElement">The processes to validate</param>
		/// <inheritdoc ctype="ArgumentNullException"/>
		protected static void ValidatePriorityElement(ProcessListItem priorityElement)
		{
			if (priorityElement == null)
			{
				throw new ArgumentNullException(nameof(priorityElement));
			}
		}

		/// <inheritdoc />
		public new void Add(ProcessListItem element)
		{
			ValidatePriorityElement(element);
			base.Add(element);
		}

		/// <inheritdoc />
		public new void AddRange(IEnumerable<ProcessListItem> collection)
		{
			var argumentList = collection.ToList();
			// The validated, de-duplicated copy is added rather than the raw input.
			base.AddRange(ValidatePriorityList(argumentList));
		}

		/// <inheritdoc />
		public new void Insert(int index, ProcessListItem item)
		{
			ValidatePriorityElement(item);
			base.Insert(index, item);
		}

		/// <inheritdoc />
		public new void InsertRange(int index, IEnumerable<ProcessListItem> collection)
		{
			var argumentList = collection.ToList();
			base.InsertRange(index, ValidatePriorityList(argumentList));
		}
	}
}
