/*
 * Exception carrying the variable whose definition was found to be recursive; ToString builds a
 * multi-line report with a header, the message, a blank line and the variable's own text.
 */
using System;
using System.Text;
using Templates.Engine.Variables;

namespace Templates.Engine.Exceptions {
  public class RecursiveDefinitionException : Exception {
    public RecursiveDefinitionException(string message, Variable variable) : base(message) {
      Variable = variable;
    }

    public Variable Variable { get; }

    public override string ToString() {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("Recursive Definition Exception:");
      sb.AppendLine(Message);
      sb.AppendLine();
      sb.AppendLine(Variable.ToString());

      return sb.ToString();
    }
  }
}
