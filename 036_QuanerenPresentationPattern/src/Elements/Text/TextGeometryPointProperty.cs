/*
 * Names Center as the one text geometry point, with a matching Description text.
 */
namespace Quaneren.Presentation.Pattern.Elements.Text
{
    using System.ComponentModel;

    public enum TextGeometryPointProperty
    {
        [Description("Center")] Center
    }
}
