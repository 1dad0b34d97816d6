namespace Quaneren.Presentation.Nesting.Actions
{
    /// <summary>
    /// The pivot of a copy rotation: the centre of the selection's combined bounds, or each copy's
    /// own centroid.
    /// </summary>
    public enum RotateAbout
    {
        Center,
        Centroid
    }
}
