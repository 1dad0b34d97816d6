/*
 * Pairs focused or unfocused with plain or nestle, giving four editor modes.
 */
namespace Quaneren.Presentation.Nesting
{
    public enum NestEditorFocusMode
    {
        Focused,
        FocusedNestle,
        Unfocused,
        UnfocusedNestle
    }
}
