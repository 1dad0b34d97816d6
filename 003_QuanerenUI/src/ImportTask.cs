/*
 * Turns imported patterns into undoable tasks: each pattern gets its own ImportTask, which passes
 * PatternReplaceTask a null old pattern, and several imports are bundled into one group task.
 */
using System.Collections.Generic;
using Quaneren.Core;

namespace Quaneren.UI
{
    /// <summary>
    /// This task simply adds new patterns to a list of patterns.
    /// </summary>
    class ImportTask : PatternReplaceTask
    {
        public ImportTask(PatternCollection owner, Pattern newPattern) :
            base(owner, null, newPattern)
        {
        }

        public override string Description
        {
            get { return "Import"; }
        }

        static public Task CreateMultiImportTask(PatternCollection owner, IEnumerable<Pattern> newPatterns)
        {
            int ncount = 0;
            GroupTask task = new GroupTask("Import Patterns");
            Task subTask = null;
            foreach (Pattern pattern in newPatterns)
            {
                subTask = new ImportTask(owner, pattern);
                task.AddTask(subTask);
                ++ncount;
            }

            // With exactly one pattern the lone ImportTask is returned instead of the group, and
            // with no patterns subTask is still null, so null is returned.
            if (ncount > 1)
                return task;
            else
                return subTask;
        }
    }



}
