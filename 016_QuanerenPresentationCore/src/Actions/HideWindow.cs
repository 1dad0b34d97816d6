/*
 * Trigger action that removes the attached window from the taskbar and hides it; ShowWindow
 * reverses both steps.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Actions
{
  public class HideWindow : TriggerAction<Window>
  {
    protected override void Invoke( object parameter )
    {
      AssociatedObject.ShowInTaskbar = false;
      AssociatedObject.Hide();
    }
  }
}
