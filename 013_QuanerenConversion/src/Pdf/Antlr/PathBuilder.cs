/*
 * Tracks the geometric state of a PDF path as it is built: the current point, the start of the
 * current subpath and the layer whose settings decide whether and where geometry is imported. A
 * NaN current point means no path is active; every painting call and CancelCurrentPath restore it.
 * Subclasses override the segment methods to emit geometry and call the base to advance the point.
 * They also implement Finish and the clipping stack.
 */
using System.Collections.Generic;
using System.Windows;
using Quaneren.Conversion.Pdf.Dialog;
using Quaneren.Core;

namespace Quaneren.Conversion.Pdf.Antlr
{
    public abstract class PathBuilder
    {
        private readonly ImportLayers _importLayers;
        private readonly Dictionary<string, PdfLayerItem> _layerMap;
        public bool NextPathIsClipping { get; set; }

        /// <summary>
        /// The constructor leaves this null. Reset, or an assignment, must run before
        /// CurrentCoreLayer, ShouldImportCurrentLayer or CurrentLayerIsFiducial is read.
        /// </summary>
        public PdfLayerItem CurrentLayer;
        private PdfLayerItem _defaultLayer;

        private Point _subPathStart;
        protected Point _currentPoint;

        protected double _tolerance;

        public bool IsActivePath => !double.IsNaN(_currentPoint.X);

        protected PathBuilder(ImportLayers importLayers, Dictionary<string, PdfLayerItem> layerMap, PdfLayerItem defaultLayer)
        {
            _importLayers = importLayers;
            _layerMap = layerMap;
            _currentPoint = new Point(double.NaN, double.NaN);
            _defaultLayer = defaultLayer;
            _tolerance = 0.001;
        }

        protected Layer CurrentCoreLayer { get { return _importLayers.GetLayer(CurrentLayer.SelectedTool); } }
        protected bool ShouldImportCurrentLayer { get { return CurrentLayer.IsImporting; } }
        protected bool CurrentLayerIsFiducial { get { return CurrentLayer.IsFiducial; } }

        public virtual void Reset()
        {
            CurrentLayer = _defaultLayer;
            _currentPoint = new Point(double.NaN, double.NaN);
        }

        public virtual void FillAndStrokePath(PdfFillRule fillRule)
        {
            _currentPoint = new Point(double.NaN, double.NaN);
        }

        public virtual void FillPath(PdfFillRule fillRule)
        {
            _currentPoint = new Point(double.NaN, double.NaN);
        }

        public virtual void StrokePath()
        {
            _currentPoint = new Point(double.NaN, double.NaN);
        }

        public virtual void NoOpPath()
        {
            _currentPoint = new Point(double.NaN, double.NaN);
        }

        public virtual void CancelCurrentPath()
        {
            _currentPoint = new Point(double.NaN, double.NaN);
            NextPathIsClipping = false;
        }

        public virtual void StartNewSubPath()
        {
            // The current point becomes the subpath start, so a later CloseSubPath returns here.
            _subPathStart = _currentPoint;
        }

        public virtual void MoveTo(Point point)
        {
            _subPathStart = point;
            _currentPoint = point;
        }

        public virtual void LineTo(Point point)
        {
            _currentPoint = point;
        }

        public virtual void CloseSubPath()
        {
            // LineTo is virtual, so a subclass draws the closing segment. Example: MoveTo(0,0),
            // LineTo(10,0), LineTo(10,10), then CloseSubPath adds (10,10) to (0,0) and leaves both
            // points at (0,0).
            LineTo(_subPathStart);
            StartNewSubPath();
        }

        public virtual void AddBezier(Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            _currentPoint = endPoint;
        }

        // From http://developer.apple.com/documentation/graphicsimaging/Conceptual/drawingwithquartz2d/dq_paths/dq_paths.html#//apple_ref/doc/uid/TP30001066-CH211-TPXREF109
        public void AddBezierControlStart(Point controlPoint, Point endPoint)
        {
            // The current point serves as the first control point.
            AddBezier(_currentPoint, controlPoint, endPoint);
        }

        public void AddBezierControlEnd(Point controlPoint, Point endPoint)
        {
            // The end point doubles as the second control point.
            AddBezier(controlPoint, endPoint, endPoint);
        }

        public abstract void Finish();

        public abstract void PushClippingPath();
        public abstract void PopClippingPath();
    }
}
