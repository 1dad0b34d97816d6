/*
 * Guide visual kinds Normal, Angle, Tangent and Distance, the same names GuideType uses.
 */
namespace Quaneren.Presentation.Pattern.Visuals
{
    public enum GuideVisualProperty
    {
        Normal,

        Angle,
        
        Tangent,
        
        Distance
    }
}
