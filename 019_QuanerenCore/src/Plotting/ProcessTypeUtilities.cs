/*
 * Classifies process types and decides which process types and tools may be assigned to an entity
 * type. IsMarkingProcess and SupportsMultiMountPoints are extension predicates over fixed case
 * lists. GetProcessTypesByEntityType builds a lazily yielded list, which GetToolsByEntityType
 * turns into a set to filter a ToolCollection by each tool's own ProcessType. Nothing here holds
 * state, so the calls can happen in any order.
 */
using Quaneren.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Plotting
{
    public static class ProcessTypeUtilities
    {
        #region ProcessType Enumerations

        /// <summary>
        /// Mark, Inkjet and Print count as marking; every other value, including any not listed,
        /// gives false.
        /// </summary>
        public static bool IsMarkingProcess(this ProcessType processType)
        {
            switch (processType)
            {
                case ProcessType.Mark:
                case ProcessType.Inkjet:
                case ProcessType.Print:
                    return true;

                default:
                    return false;
            }
        }
        public static bool SupportsMultiMountPoints(this ProcessType processType)
        {
            switch (processType)
            {
                case ProcessType.Cut:
                case ProcessType.Notch:
                case ProcessType.Crease:
                case ProcessType.Punch:
                    return true;

                default:
                    return false;
            }
        }

        #endregion

        #region ProcessTypeList generator

        /// <summary>
        /// Yields in a fixed order and stops early for the most restricted types: BarcodeEntity
        /// gives Reference, Print, and TextEntity gives Reference, Print, Mark, Inkjet. Other types
        /// get those four plus whatever the branches below add. As an iterator, nothing runs until
        /// the result is enumerated.
        /// </summary>
        public static IEnumerable<ProcessType> GetProcessTypesByEntityType(Type type)
        {
            yield return ProcessType.Reference;
            yield return ProcessType.Print;

            if (type == typeof(BarcodeEntity)) yield break;

            yield return ProcessType.Mark;
            yield return ProcessType.Inkjet;

            if (type == typeof(TextEntity)) yield break;

            // IsSubclassOf is strict, so ContinuousEntity itself adds no Cut or Crease; only types
            // derived from it do.
            if (type.IsSubclassOf(typeof(ContinuousEntity)))
            {
                yield return ProcessType.Cut;
                yield return ProcessType.Crease;
            }
            // This chain is separate from the check above, so a type can collect items from both.
            if (type == typeof(PointEntity))
            {
                yield return ProcessType.Drill;
                yield return ProcessType.Punch;
            }
            else if (type == typeof(FontEntity))
            {
                yield return ProcessType.Cut;
            }
        } // End of the ProcessType enumerable

        /// <summary>
        /// Gets the process types by entity type.
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>IEnumerable of process types</returns>
        public static IEnumerable<ProcessType> GetProcessTypesByEntityType<T>()
        {
            return GetProcessTypesByEntityType(typeof(T));
        }

        /// <summary>
        /// Gets all the process types.
        /// </summary>
        /// <value>
        /// All process types.
        /// </value>
        public static IEnumerable<ProcessType> AllProcessTypes
        {
            get
            {
                return Enum.GetValues(typeof(ProcessType)).Cast<ProcessType>();
            }
        }

        public static IEnumerable<ProcessType> SeamProcessTypes
        {
            get
            {
                yield return ProcessType.Mark;
                yield return ProcessType.Inkjet;
                yield return ProcessType.Cut;
                yield return ProcessType.Crease;
                yield return ProcessType.Reference;
            }
        }

        /// <summary>
        /// Gets the tools by the type of entity.
        /// </summary>
        /// <param name="type">entity type</param>
        /// <param name="toolCollection">ToolCollection</param>
        /// <returns>Tools as IEnumerable</returns>
        public static IEnumerable<Tool> GetToolsByEntityType(Type type, ToolCollection toolCollection)
        {
            // The set is built once per call, but the Where is lazy, so the collection is read
            // each time the result is enumerated and reflects later changes to it. Remapped tools
            // are judged by their own ProcessType, not by their Remap's.
            var processTypes = new HashSet<ProcessType>(GetProcessTypesByEntityType(type));
            return toolCollection.Where(t => processTypes.Contains(t.ProcessType));
        }

        #endregion
    }
}
