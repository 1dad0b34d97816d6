/*
 * Two states for a notch creation point: Normal or Pressed.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public enum NotchCreationPointOption
    {
        Normal,

        Pressed
    }
}
