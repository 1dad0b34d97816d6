/*
 * Exception for a template path that keeps the path's first and last points.
 */
using System;

namespace Templates.Engine.Exceptions {
  public class TemplatePathException : Exception {
    public TemplatePathException(string message, TemplatePoint firstPathPoint, TemplatePoint lastPathPoint) : base(message) {
      FirstPathPoint = firstPathPoint;
      LastPathPoint = lastPathPoint;
    }

    public TemplatePoint FirstPathPoint { get; private set; }

    public TemplatePoint LastPathPoint { get; private set; }

    public override string ToString() {
      // Argument 0 is the newline separator, so the output is the message, the first point and the
      // last point on three lines.
      return string.Format("{1}{0}{2}{0}{3}", "\n", Message, FirstPathPoint, LastPathPoint);
    }
  }
}
