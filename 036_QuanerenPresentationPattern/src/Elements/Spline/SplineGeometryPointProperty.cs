/*
 * Names the spline point roles Start, Point and End, each with a Description of the same word.
 */
namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    using System.ComponentModel;

    public enum SplineGeometryPointProperty
    {
        [Description("Start")] Start,

        [Description("Point")] Point,

        [Description("End")] End
    }
}
