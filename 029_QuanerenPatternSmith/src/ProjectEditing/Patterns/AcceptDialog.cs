using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    /// <summary>
    /// Closes the dialog window as accepted; for windows whose markup has no code of its own.
    /// </summary>
    public class AcceptDialog : TriggerAction<Window>
    {
        protected override void Invoke(object parameter)
        {
            AssociatedObject.DialogResult = true;
        }
    }
}
