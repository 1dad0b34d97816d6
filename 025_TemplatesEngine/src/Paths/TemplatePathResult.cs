/*
 * Read-only holder for one evaluated template path: its start and end point ids, computed
 * positions keyed by point id, interior point ids, a net distance, whether the end was specified,
 * and the end point's original position.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Templates.Engine.Paths {
  internal class TemplatePathResult {
    public TemplatePathResult(Dictionary<Guid, Point2d> evaluatedPoints, List<Guid> interiorPathPoints, double netDistance, bool endSpecified,
                              Guid pathStartPoint, Guid pathEndPoint, Point2d originalEnd) {
      NetDistance = netDistance;
      // The dictionary and list are stored by reference, not copied.
      EvaluatedPoints = evaluatedPoints;
      InteriorPathPoints = interiorPathPoints;
      EndSpecified = endSpecified;
      PathStart = pathStartPoint;
      PathEnd = pathEndPoint;
      OriginalPathEndPoint = originalEnd;
    }

    public Point2d OriginalPathEndPoint { get; }
    public Guid PathStart { get; }
    public Guid PathEnd { get; }
    public double NetDistance { get; }
    public bool EndSpecified { get; }
    public Dictionary<Guid, Point2d> EvaluatedPoints { get; }
    public List<Guid> InteriorPathPoints { get; }
  }
}
