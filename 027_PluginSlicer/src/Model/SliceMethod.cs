namespace Plugin.Slicer.Model
{
  /// <summary>
  /// Member order sets the underlying values; LastSliceMethod is stored in settings, so reordering
  /// or inserting can change what saved values mean.
  /// </summary>
  public enum SliceMethod
  {
    /// <summary>
    /// Default method (first pattern placed in the center, the rest are abutted to the right)
    /// </summary>
    Default,

    /// <summary>
    /// This method divides excess space before and after the slice equally
    /// </summary>
    Center,

    /// <summary>
    /// Each piece includes an equal amount of excess
    /// </summary>
    Equal,

    /// <summary>
    /// No excess material is included
    /// </summary>
    Minimum,

    /// <summary>
    /// Center Panel
    /// </summary>
    CenterPanel
  }



}
