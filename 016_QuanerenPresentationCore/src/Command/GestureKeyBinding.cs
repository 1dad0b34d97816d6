using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Command
{
    /// <summary>
    /// This was implemented based on the following stackoverflow question
    /// http://stackoverflow.com/questions/23623976/binding-keys-of-shift-ctrl-alt-for-inputbinding
    /// </summary>
    public class GestureKeyBinding : KeyBinding
    {
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // The gesture is replaced only when the Command property changes to an
            // IGestureCommand. The mouse gesture is not carried over, and later changes to the
            // command's GestureKey do not reach this binding.
            var command = e.NewValue as IGestureCommand;
            // Make sure the new property value is not null and new property is command
            // be careful not to accidentally overwrite the key gesture
            if (null != command && e.Property == CommandProperty)
            {
                // Take the key gesture from the command's gesture key and modifier
                base.Gesture = new KeyGesture(command.GestureKey, command.GestureModifier);
            }
        }
    }
}
