/*
 * Exception that carries any number of template points involved in an error, and in ToString lists
 * each point's coordinates, id and connected point ids.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Templates.Engine.Exceptions {
  public class TemplatePointException : Exception {
    public TemplatePointException(string message, params TemplatePoint[] points)
      : base(message) {
      // Both constructors copy the points into a new list, so adding or removing items in the
      // caller's array or sequence afterwards does not change the report.
      TemplatePoints = new List<TemplatePoint>(points);
    }

    public TemplatePointException(string message, IEnumerable<TemplatePoint> points)
      : base(message) {
      TemplatePoints = new List<TemplatePoint>(points);
    }

    public List<TemplatePoint> TemplatePoints { get; private set; }

    public override string ToString() {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("TemplatePoint Exception:");
      sb.AppendLine(Message);
      sb.AppendLine();

      foreach (TemplatePoint p in TemplatePoints) {
        sb.AppendLine(string.Format("TemplatePoint: X: {0} Y: {1}", p.X, p.Y));
        sb.AppendLine(string.Format("Id: {0}", p.Id));
        sb.AppendLine("Connected Point Ids:");
        foreach (Guid guid in p.ConnectedPoints) {
          sb.AppendLine(string.Format("Id: {0}", guid));
        }
      }

      return sb.ToString();
    }
  }
}
