namespace Quaneren.Core.CallabexDiscovery
{
  /// <summary>Language used for display.</summary>
  public enum DisplayLanguage
  {
    /// <summary>
    /// The numeric values may be stored, so keep them fixed.
    /// </summary>
    English = 0,
    Spanish = 1,
    French = 2,
    German = 3,
    Japanese = 4
  }
}
