/*
 * Bundles the state of one material replacement: the old and new template lists fixed at
 * construction, nests removed per template (a list each), nests added per template (one each), and
 * a flag that starts false.
 */
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public class ReplaceMaterialsHelper
    {
        public Dictionary<MaterialTemplate, List<Nest>> RemovedNests { get; set; } = new Dictionary<MaterialTemplate, List<Nest>>();
        public Dictionary<MaterialTemplate, Nest> AddedNests { get; set; } = new Dictionary<MaterialTemplate, Nest>();
        public ReplaceMaterialsHelper(ReadOnlyCollection<MaterialTemplate> oldTemplates, ReadOnlyCollection<MaterialTemplate> newTemplates)
        {
            OldTemplates = oldTemplates;
            NewTemplates = newTemplates;
        }

        public ReadOnlyCollection<MaterialTemplate> OldTemplates { get; }
        public ReadOnlyCollection<MaterialTemplate> NewTemplates { get; }
        /// <summary>
        /// A public field rather than a property; nothing in this class sets it to true.
        /// </summary>
        public bool HasDoneActionOnce = false;
    }
}
