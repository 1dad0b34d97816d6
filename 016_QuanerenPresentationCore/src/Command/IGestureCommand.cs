using System.Windows.Input;

namespace Quaneren.Presentation.Core.Command
{
    /// <summary>
    /// Defines the members keyboard and mouse gestures.
    /// </summary>
    /// <remarks>
    /// Copied from ICommandInfo definition in https://actiprosoftware.com/docs/ribbon/definitions/icommandinfo.html.
    /// </remarks>
    public interface IGestureCommand
    {
        /// <summary>
        /// Key and modifiers together form the keyboard gesture; MouseGesture is a separate mouse
        /// gesture.
        /// </summary>
        Key GestureKey { get; set; }
        ModifierKeys GestureModifier { get; set; }
        MouseAction MouseGesture { get; set; }
    }
}
