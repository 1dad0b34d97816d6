/*
 * Exception that wraps an inner exception under a header message.
 */
using System;

namespace Templates.Engine.Exceptions {
  public class TemplatesEngineException : Exception {
    public TemplatesEngineException(string header, Exception innerException) : base(header, innerException) { }

    public override string ToString() {
      // Prints the header, then the inner type name and message, e.g. "Load failed", newline,
      // "System.IO.IOException: disk error"; with no inner exception the second line is just ": ".
      return string.Format("{0}\n{2}: {1}",
                           Message,
                           InnerException != null ? InnerException.Message : "",
                           InnerException != null ? InnerException.GetType().ToString() : "");
    }
  }
}
