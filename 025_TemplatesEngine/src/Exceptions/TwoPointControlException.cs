/*
 * Exception tied to a two-point control; ToString reports the message followed by the control's
 * variable name, value and start and end point ids, so the control must be non-null when it is
 * printed.
 */
using System;
using System.Text;
using Templates.Engine.Controls;

namespace Templates.Engine.Exceptions {
  public class TwoPointControlException : Exception {
    public TwoPointControlException(string message, TwoPointControl control) : base(message) {
      Control = control;
    }

    public TwoPointControl Control { get; private set; }

    public override string ToString() {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("Control Exception:");
      sb.AppendLine(Message);
      sb.AppendLine();
      sb.AppendLine(string.Format("Control: {0}  Value: {1}", Control.VariableName, Control.Value));
      sb.AppendLine(string.Format("StartPoint ID: {0}", Control.StartPointId));
      sb.AppendLine(string.Format("EndPoint ID: {0}", Control.EndPointId));

      return sb.ToString();
    }
  }
}
