/*
 * Describes creation from a list of points on a layer, tagged with a CoordinateMode; Absolute is
 * used when the mode is omitted.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
    public class CoordinateCreationSource : CreationSource
    {
	    public CoordinateCreationSource(EntityVisual visual, Quaneren.Core.Layer layer, ReadOnlyCollection<Point2d> points, CoordinateMode mode = CoordinateMode.Absolute)
		    : base(visual, layer)
	    {
		    Mode = mode;
		    // The collection is stored as passed, so it reflects any later change to the list it
		    // wraps.
		    Points = points;
	    }

	    public ReadOnlyCollection<Point2d> Points { get; private set; }
		public CoordinateMode Mode { get; private set; }
	}
}
