/*
 * Exception carrying only a message, with no extra context fields.
 */
using System;

namespace Templates.Engine.Exceptions {
  public class TplParseException : Exception {
    public TplParseException(string message) : base(message) { }
  }
}
