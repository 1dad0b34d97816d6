/*
 * Lists the three kinds of marking passed to the editor's ToggleMarking: pattern, hole and table.
 */
namespace Quaneren.CadShotVision.Presentation.Marking
{
    public enum MarkType
    {
        Pattern,
        Hole,
        Table
    }
}
