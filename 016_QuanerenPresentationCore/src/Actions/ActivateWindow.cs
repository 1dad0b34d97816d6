using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Actions
{
  /// <summary>
  /// Activates (brings to the top)
  /// a Window.
  /// </summary>
  public class ActivateWindow : TriggerAction<Window>
  {
    /// <summary>
    /// Invokes the action.
    /// </summary>
    /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
    protected override void Invoke( object parameter )
    {
      // Brings the attached window to the foreground and gives it focus. This has no effect if the
      // window is hidden.
      AssociatedObject.Activate();
    }
  }
}
