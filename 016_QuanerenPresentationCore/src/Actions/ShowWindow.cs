using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Actions
{
  /// <summary>
  /// Shows a window in the taskbar and activates it.
  /// </summary>
  public class ShowWindow : TriggerAction<Window>
  {
    /// <summary>
    /// Invokes the action.
    /// </summary>
    /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
    protected override void Invoke( object parameter )
    {
      // The window is shown first, because Activate has no effect on a hidden window. The taskbar
      // entry is restored, undoing HideWindow.
      AssociatedObject.Show();
      AssociatedObject.ShowInTaskbar = true;
      AssociatedObject.Activate();
    }
  }
}
