/*
 * Single-member enum naming Text as the only text geometry focus property.
 */
namespace Quaneren.Presentation.Pattern.Elements.Text
{
    public enum TextGeometryFocusProperty
    {
        Text
    }
}
