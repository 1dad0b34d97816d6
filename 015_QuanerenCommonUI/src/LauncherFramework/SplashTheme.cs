/*
 * Two-value enum where Light is the default, zero, and Dark is one.
 */
namespace Quaneren.Common.UI.LauncherFramework
{
    public enum SplashTheme
    {
        Light,
        Dark
    }
}
