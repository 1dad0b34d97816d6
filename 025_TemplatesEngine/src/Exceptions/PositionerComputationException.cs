/*
 * Exception raised while computing a template point's position; it holds the point itself and
 * prints it on a line after the message.
 */
using System;

namespace Templates.Engine.Exceptions {
  public class PositionerComputationException : Exception {
    public PositionerComputationException(string message, TemplatePoint currentPoint) : base(message) {
      Point = currentPoint;
    }

    public TemplatePoint Point { get; }

    public override string ToString() {
      return string.Format("{0}\nPoint: {1}", Message, Point);
    }
  }
}
