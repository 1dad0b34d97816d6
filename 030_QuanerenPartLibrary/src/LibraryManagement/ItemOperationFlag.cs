/*
 * Choice of which items an operation covers: none, all, or only the selected ones.
 */
namespace Quaneren.PartLibrary.LibraryManagement
{
    public enum ItemOperationFlag
    {
        None,
        All,
        Selected
    }
}
