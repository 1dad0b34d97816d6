/*
 * Base for serializable containers that pair a ProcessList with the container-wide SortingOptions.
 * Subclasses implement WithSortingOptions and the parameterless GetProcessGroups, usually by
 * calling the generator-based GetProcessGroups here with a factory for their own type.
 * GetDerivedTypes gives the data-contract serializer the subclasses it may meet, which it finds by
 * reflection. ExtensionData keeps unknown serialized members so they survive a round trip.
 */
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    [KnownType("GetDerivedTypes")]
    public abstract class ProcessListContainer : IExtensibleDataObject
    {
        [DataMember(Name = "Contents")]
        private readonly ProcessList _contents;

        [DataMember(Name = "SortingOptions")]
        private readonly SortingOptions _sortingOptions;


        public abstract ProcessListContainer WithSortingOptions(SortingOptions sortingOptions);

        public abstract IEnumerable<ProcessListContainer> GetProcessGroups<T>() where T : ProcessSignal;

        /// <summary>
        /// Scans loaded "Quaneren" assemblies for data-contract known types, like
        /// Sorter.GetDerivedTypes.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            Type type = typeof(ProcessListContainer);
            // The p != type test removes only the base class itself, so abstract subclasses such
            // as PriorityListContainer are returned too; ToList takes a snapshot of the assembly
            // list before GetTypes runs on each assembly.
            return AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
                .SelectMany(s => s.GetTypes()).Where(p => type.IsAssignableFrom(p) && p != type);
        }

        public ProcessList Contents
        {
            get { return _contents; }
        }

        public SortingOptions SortingOptions
        {
            get { return _sortingOptions; }
        }

        public ExtensionDataObject ExtensionData { get; set; }

        #region Constructor Methods
        /// <summary>
        /// Both arguments are required, and a null throws ArgumentNullException before either field
        /// is set.
        /// </summary>
        protected ProcessListContainer(ProcessList contents, SortingOptions sortingOptions)
        {
            if (contents == null) throw new ArgumentNullException("contents");
            if (sortingOptions == null) throw new ArgumentNullException("sortingOptions");
            _contents = contents;
            _sortingOptions = sortingOptions;
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Splits the contents into groups, each closed by an item whose exact runtime type is T;
        /// subclasses of T do not count. With T = PassBreak, the contents [A, B, PassBreak(o1), C,
        /// PassBreak(o2), PassBreak(o3), D] yield [A, B, PassBreak(o1)] with o1 and [C,
        /// PassBreak(o2)] with o2. PassBreak(o3) is dropped because no item comes before it. The
        /// trailing [D] is yielded with the container's own options only if it holds a Tool.
        /// </summary>
        public virtual IEnumerable<ProcessListContainer> GetProcessGroups<T>(Func<IEnumerable<ProcessListItem>, SortingOptions, ProcessListContainer> generator) where T : ProcessSignal
        {
            var list = new List<ProcessListItem>();
            foreach (var element in _contents)
            {

                if (element.GetType() == typeof (T))
                {
                    if (list.Count > 0)
                    {
                        list.Add(element);
                        // The cast holds because T is constrained to ProcessSignal; the group
                        // takes the options of its closing item, not the container's.
                        yield return generator(list, ((ProcessSignal)element).SortingOptions);
                        // A new list is started instead of clearing the old one, so later items
                        // never change the list already handed to the generator.
                        list = new List<ProcessListItem>();

                    }
                    continue;
                }


                list.Add(element);
            }
            // A trailing run with no Tool in it is dropped without being yielded.
            if (list.Count > 0 && list.Any(e => e is Tool ))
                yield return generator(list, _sortingOptions);
        }
        #endregion

    }
}
