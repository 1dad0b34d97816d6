using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting.Collections
{
	/// <summary>
	/// An abstract container for an ordered list of <see cref="T:Quaneren.Core.Plotting.Sorting.Collections.ProcessListItem"/>s
	/// </summary>
	[CollectionDataContract(Namespace = "http://quaneren.com/xml/plotting")]
	[KnownType(nameof(GetDerivedTypes))]
	public abstract class ProcessList : List<ProcessListItem>
	{
		/// <summary>
		/// These are the known types for the data contract serializer. Every loaded assembly whose
		/// name contains "Quaneren" is scanned for PriorityList subclasses, so a subclass in an
		/// assembly that is not yet loaded cannot be deserialized.
		/// </summary>
		internal static IEnumerable<Type> GetDerivedTypes()
		{
			Type type = typeof(PriorityList);

			// GetTypes can throw ReflectionTypeLoadException if any scanned assembly fails to load
			// its types.
			return from r in
				AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
					   from p in r.GetTypes()
					   where type.IsAssignableFrom(p) && p != type
					   select p;
		}

		protected ProcessList() { }

		protected ProcessList(IEnumerable<ProcessListItem> priorityList) : base(priorityList)
		{
		}

		protected ProcessList(params ProcessListItem[] priorityList)
			: this(priorityList.AsEnumerable())
		{
		}
	}
}
