/*
 * Choices when a document changes: ignore it, reload it without saving, or save and then reload.
 */
namespace Quaneren.PatternSmith.ProjectEditing
{
    public enum DocumentChangedAction
    {
        Ignore,
        ReloadWithoutSaving,
        SaveAndReload,
    }
}
