using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Plotting.Sorting.Collections
{
	/// <summary>
	/// A prioritized list of process types. 
	/// </summary>
	/// <remarks>
	/// This is used to denote the preferential order in which processes are plotted or become active. Each process
	/// type must be listed in order of preference; processes higher up on the list will be preferred.
	/// </remarks>
	public class ProcessPriorityList : PriorityList
	{
		/// <summary>
		/// The process elements contained in the list. <see cref="T:System.Collections.Generic.List`1"/>
		/// </summary>
		public IEnumerable<ProcessTypeProcessListItem> ProcessTypes => this
			.Where(element => element is ProcessTypeProcessListItem)
			.Select(element => (ProcessTypeProcessListItem)element);

		/// <summary>
		/// Gets or sets the specified element <see cref="ProcessPriorityList"/>
		/// </summary>
		/// <param name="index">The element to access</param>
		public new ProcessListItem this[int index]
		{
			get
			{
				return base[index];
			}
			set
			{
				ValidateProcessPriorityElement(value);
				base[index] = value;
			}
		}

		/// <summary>
		/// Create a new ProcessPriorityList
		/// </summary>
		protected ProcessPriorityList()
		{
		}

		/// <summary>
		/// Create a new ProcessPriorityList
		/// </summary>
		/// <param name="priorityList">The priority list</param> 
		public ProcessPriorityList(IEnumerable<ProcessListItem> priorityList)
			: base(ValidateProcessPriorityList(priorityList))
		{
		}
		
		/// <summary>
		/// Create a new ProcessPriorityList
		/// </summary>
		/// <param name="list">The priority list</param> 
		public ProcessPriorityList(params ProcessListItem[] list)
			: base(ValidateProcessPriorityList(list))
		{
		}

		/// <summary>
		/// Validate the supplied elements to ensure that the priority list has no missing elements.
		/// </summary>
		/// <param name="priorityList">The priority list</param> 
		protected static IEnumerable<ProcessListItem> ValidateProcessPriorityList(IEnumerable<ProcessListItem> priorityList)
		{
			// The base check throws on null elements and drops duplicate references.
			priorityList = PriorityList.ValidatePriorityList(priorityList);

			var processTypes = new List<ProcessTypeProcessListItem>();
			foreach (var element in priorityList)
			{
				// This check repeats the null check the base validation already made.
				PriorityList.ValidatePriorityElement(element);

				if (element is Tool)
					throw new ArgumentException("Tools not allowed in process type priority list.");

				var asProcessTypeListItem = element as ProcessTypeProcessListItem;
				if (asProcessTypeListItem != null)
				{
					if (processTypes.Any(e => e.ProcessType == asProcessTypeListItem.ProcessType))
						throw new ArgumentException("Duplicate process types not allowed in process type priority list.");
					processTypes.Add(asProcessTypeListItem);
				}
			}

			return priorityList;
		}

		/// <summary>
		/// Validate supplied element to ensure that the priority list has no tools
		/// and no duplicate process types.
		/// </summary>
		/// <param name="priorityElement">The element to validate</param>
		protected void ValidateProcessPriorityElement(ProcessListItem priorityElement)
		{
			// Tools are rejected. Process types may appear at most once each, compared by
			// ProcessType and not by reference.
			if (priorityElement is Tool)
				throw new ArgumentException("Tools not allowed in process type priority list.");

			var asProcessTypeListItem = priorityElement as ProcessTypeProcessListItem;

			// Duplicate criteria must apply to the process type
			if (asProcessTypeListItem != null &&
				(this.Any(e => (e as ProcessTypeProcessListItem) is ProcessTypeProcessListItem
				&& (e as ProcessTypeProcessListItem).ProcessType == asProcessTypeListItem.ProcessType)))
			{
				throw new ArgumentException("Duplicate process types not allowed in process type priority list.");
			}
		}

		/// <inheritdoc />
		/// <summary cref="T:System.Collections.Generic.List`1"/>
		public new void Add(ProcessListItem element)
		{
			ValidateProcessPriorityElement(element);
			base.Add(element);
		}

		/// <inheritdoc />
		/// <summary cref="T:System.Collections.Generic.List`1"/>
		public new void AddRange(IEnumerable<ProcessListItem> collection)
		{
			// The list validation checks the collection itself; each element is then checked
			// against the current contents, as Add and Insert do.
			var items = ValidateProcessPriorityList(collection).ToList();
			foreach (var item in items)
				ValidateProcessPriorityElement(item);
			base.AddRange(items);
		}
		
		/// <inheritdoc />
		/// <summary cref="T:System.Collections.Generic.List`1"/>
		public new void Insert(int index, ProcessListItem item)
		{
			ValidateProcessPriorityElement(item);
			base.Insert(index, item);
		}

		/// <inheritdoc />
		/// <summary cref="T:System.Collections.Generic.List`1"/>
		public new void InsertRange(int index, IEnumerable<ProcessListItem> collection)
		{
			var items = ValidateProcessPriorityList(collection).ToList();
			foreach (var item in items)
				ValidateProcessPriorityElement(item);
			base.InsertRange(index, items);
		}
	};
}
