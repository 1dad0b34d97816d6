/*
 * Notch creation tool action kinds: Added, Removed or Replaced.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public enum NotchCreationToolAction
    {
        Added,

        Removed,
        
        Replaced
    }
}
