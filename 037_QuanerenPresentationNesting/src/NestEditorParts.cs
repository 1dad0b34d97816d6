/*
 * Template part names for the view, canvas, overlay, scroll bar and the two rulers, all prefixed
 * with PART_.
 */
namespace Quaneren.Presentation.Nesting
{
    public static class NestEditorParts
    {
        public const string View = "PART_View";
        public const string Canvas = "PART_Canvas";
        public const string Overlay = "PART_Overlay";
        public const string ScrollBar = "PART_ScrollBar";
        public const string VerticalRuler = "PART_VerticalRuler";
        public const string HorizontalRuler = "PART_HorizontalRuler";
    }
}
