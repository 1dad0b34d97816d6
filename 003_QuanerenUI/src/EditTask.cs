/*
 * Replaces one pattern with another in a pattern collection as a task labelled "Edit Pattern"; the
 * static factory hands a fresh EditTask to the base class's BuildTaskWithCopyUpdate, together with
 * the materials.
 */
using Quaneren.Core;

namespace Quaneren.UI
{
    class EditTask : PatternReplaceTask
    {
        public EditTask(PatternCollection owner, Pattern oldPattern, Pattern newPattern)
            : base(owner, oldPattern, newPattern)
        {
        }

        public override string Description
        {
            get { return "Edit Pattern"; }
        }

        public static Task BuildEditTaskWithCopyUpdate(PatternCollection owner, Pattern oldPattern,
                                                             Pattern newPattern, MaterialCollection materials)
        {
            // The same label is passed here as well as returned by Description.
            return BuildTaskWithCopyUpdate(new EditTask(owner, oldPattern, newPattern), "Edit Pattern", owner, oldPattern, newPattern, materials);
        }
    }
}
