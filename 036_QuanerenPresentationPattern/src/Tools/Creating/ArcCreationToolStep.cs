/*
 * Arc creation steps, declared in the order Start, End, Middle.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public enum ArcCreationToolStep
    {
        Start,

        End,

        Middle
    }
}
