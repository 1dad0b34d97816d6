/*
 * Passes the regenerated entity collections and the master fiducial locations to whoever plots
 * them. Cancel is a settable flag that a receiver of these arguments can change.
 */
using Quaneren.Core.Geometry;
using Quaneren.Vision.ImageProcessing;
using System.Collections.Generic;

namespace Quaneren.PrintedGraphics
{
    public class PlotPrintedPatternEventArgs
    {
        public PlotPrintedPatternEventArgs(IReadOnlyList<TransformedEntityCollection> entities, IReadOnlyList<Point2d> masterFiducialLocations)
        {
            Entities = entities;
            MasterFiducialLocations = masterFiducialLocations;
        }

        public IReadOnlyList<TransformedEntityCollection> Entities { get; }
        public IReadOnlyList<Point2d> MasterFiducialLocations { get; }

        public bool Cancel { get; set; }
    }
}
