using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Actions
{
  public class CloseWindow : TriggerAction<Window>
  {
    protected override void Invoke(object parameter)
    {
      // WPF throws InvalidOperationException when DialogResult is set on a window that was not
      // shown with ShowDialog.
      try
      {
        var args = parameter as CloseWindowEventArgs;
        if (args != null)
        {
          AssociatedObject.DialogResult = args.Result;
        }

      }
      catch (System.InvalidOperationException)
      {
        // Such a window takes no result at all, so setting another one would throw again; it
        // is only closed below.
      }

      try
      {
        // Any exception from Close is swallowed, for example when the window is already closing.
        AssociatedObject.Close();
      }
      catch
      {}
    }
  }

  /// <summary>
  /// Carries the dialog result that CloseWindow applies. It is immutable.
  /// </summary>
  public class CloseWindowEventArgs : System.EventArgs
  {
    readonly private bool _result;

    public CloseWindowEventArgs(bool result)
    {
      _result = result;
    }

    public bool Result
    {
      get { return _result; }
    }
  }
}
