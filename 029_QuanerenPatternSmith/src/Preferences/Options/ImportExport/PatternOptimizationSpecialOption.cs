namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    /// <summary>
    /// Picks special handling during pattern optimization, or None for the normal path.
    /// </summary>
    public enum PatternOptimizationSpecialOption
    {
        None, //No specialized optimization will occur
        DoNothing, //Completely skips pattern optimization all together.  Useful for trouble shooting DXF issues
    }
}
