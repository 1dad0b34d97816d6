/*
 * Arc sweep steps, declared as Center, RadiusAndStartAngle, then SweepAngle.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public enum ArcSweepCreationToolStep
    {
        Center,

        RadiusAndStartAngle,

        SweepAngle
    }
}
