/*
 * Supplies the single fixed group name shared by drag-and-drop participants.
 */
namespace Quaneren.Common.UI.LibraryFramework.Grouping
{
    public static class DragDropGroups
    {
        public static string DragDropGroupName => "Quaneren.Groups.UI";
    }
}
