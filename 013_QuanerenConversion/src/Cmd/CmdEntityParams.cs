/*
 * Holds a layer, a point list and three value pairs (lead, U1, U2) in one mutable struct. The list
 * is kept by reference, so later changes to it show through.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using System.Collections.Generic;

namespace Quaneren.Conversion.Cmd
{
  struct CmdEntityParams
  {
    public Layer layer;
    public IList<Point2d> points;
    public double lead1;
    public double lead2;
    public double u1a;
    public double u1b;
    public double u2a;
    public double u2b;

    /// <summary>
    /// Arguments map to fields in order: lead1, lead2, u1a, u1b, u2a, u2b.
    /// </summary>
    public CmdEntityParams(Layer theLayer, IList<Point2d> thePoints, double inLead1, double inLead2, double inU1a, double inU1b, double inU2a, double inU2b)
    {
      this.layer = theLayer;
      this.points = thePoints;
      this.lead1 = inLead1;
      this.lead2 = inLead2;
      this.u1a = inU1a;
      this.u1b = inU1b;
      this.u2a = inU2a;
      this.u2b = inU2b;
    }
  }
}
