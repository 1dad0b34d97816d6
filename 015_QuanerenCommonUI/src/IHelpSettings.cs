/*
 * Supplies one integer setting, ToolTipInitialShowDelay, which consumers can only read.
 */
namespace Quaneren.Common.UI
{
    public interface IHelpSettings
    {
        int ToolTipInitialShowDelay { get; }
    }
}
