using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Quaneren.Presentation.Core.Actions
{
  /// <summary>
  /// Focuses a specific control.
  /// </summary>
  public class Focus : TriggerAction<DependencyObject>
  {
    #region Overrides of TriggerAction<DependencyObject>
    /// <summary>
    /// Focuses the action.
    /// </summary>
    /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
    protected override void Invoke(object parameter)
    {
      // Focus is deferred through the dispatcher at Send priority, so it runs after the current
      // handler has finished. Targets that are not UIElements are ignored.
      Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {
        var uiElement = AssociatedObject as UIElement;
        uiElement?.Focus();
      }), DispatcherPriority.Send);
    }
    #endregion Overrides of TriggerAction<DependencyObject>
  }
}
