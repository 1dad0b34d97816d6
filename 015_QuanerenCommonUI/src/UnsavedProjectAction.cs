/*
 * Four choices: Save, DontSave, Cancel and Ask, with Save as zero.
 */
namespace Quaneren.Common.UI
{
    public enum UnsavedProjectAction
    {
        Save, DontSave, Cancel, Ask
    }
}
