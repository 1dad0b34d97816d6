namespace Templates.Engine
{
    /// <summary>
    /// Where a group's insertion point comes from: a picked template point or the centre of the
    /// grouped entities.
    /// </summary>
    public enum InsertionPointType
    {
        TemplatePoint,
        Centroid
    }
}
