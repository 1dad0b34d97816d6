/*
 * Named editor display settings; ElementHighlightSize, as value zero, is the default.
 */
namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    public enum DisplayPreview
    {
        ElementHighlightSize,
        PerimeterStrokeDashes,
        PointSize,
    }
}
