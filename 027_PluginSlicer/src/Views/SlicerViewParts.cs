/*
 * Holds the WPF template part names View, Canvas and Overlay as constants with the PART_ prefix.
 */
namespace Plugin.Slicer.Views
{
    public class SlicerViewParts
    {
        public const string View = "PART_View";
        public const string Canvas = "PART_Canvas";
        public const string Overlay = "PART_Overlay";
    }
}
