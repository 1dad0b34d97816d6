using System;

namespace Quaneren.Presentation.Core.Editors
{
  public class ChangesCompletedEventArgs : EventArgs
  {
    /// <summary>
    /// Both arguments are optional; a bare instance carries a null parameter and no initial
    /// request.
    /// </summary>
    public ChangesCompletedEventArgs(object parameter = null, bool isInitialRequested = false)
    {
      Parameter = parameter;
      IsInitialRequested = isInitialRequested;
    }


    public object Parameter { get; }
    public bool IsInitialRequested { get; }

    /// <summary>
    /// The name of the object the changes were made for, where the one who made them gave one
    /// (PatternSmith's PrintShot looks for its job automation's); null otherwise.
    /// </summary>
    public string ObjectName { get; set; }
  }
}
