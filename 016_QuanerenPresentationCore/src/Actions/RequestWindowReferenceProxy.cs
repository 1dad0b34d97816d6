/*
 * Lets code without a view ask for a Window by raising an event and reading back whatever Window
 * the handlers stored in the args, as the RequestWindowReference action does.
 */
using System;
using System.Windows;

namespace Quaneren.Presentation.Core.Actions
{
  public class RequestWindowReferenceProxy
  {
    public event EventHandler<RequestWindowReferenceEventArgs> RequestWindowReference;

    public Window GetWindowReference(bool isUsingMainWindowAsDefault = false)
    {
      var e = new RequestWindowReferenceEventArgs(isUsingMainWindowAsDefault);
      RequestWindowReference?.Invoke(this, e);
      return e.Window;
    }
  }
}
