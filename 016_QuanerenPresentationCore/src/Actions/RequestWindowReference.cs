/*
 * Trigger action that answers a window-reference request by writing its attached Window into
 * RequestWindowReferenceEventArgs; any other parameter is ignored.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Actions
{
  public class RequestWindowReference : TriggerAction<Window>
  {
    protected override void Invoke(object parameter)
    {
      var requestWindow = parameter as RequestWindowReferenceEventArgs;
      if (requestWindow != null)
      {
        requestWindow.Window = AssociatedObject;
      }
    }
  }
}
