/*
 * Focus targets for three toggle switches: preview, original element and auto-close.
 */
namespace Quaneren.Presentation.Pattern.Tools
{
    public enum MiscellaneousFocusProperty
    {
        PreviewToggleSwitch,

        OriginalElementToggleSwitch,

        AutoCloseToggleSwitch
    }
}
