/*
 * Tool visibility: Visible, Hidden or Excluded, numbered 0 to 2.
 */
namespace Quaneren.Core.Plotting
{
    public enum ToolVisibility
    {
        Visible,
        Hidden,
        Excluded
    }
}
