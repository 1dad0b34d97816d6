/*
 * Records path operations as readable text lines in _path while passing each call on to the base
 * PathBuilder. The buffer is replaced on Reset and on each painting call, so it only holds the
 * path being built, and Finish does nothing. LineTo drops any segment that is no longer than the
 * inherited _tolerance and skips the base call for it; with a tolerance of 0.01, a line from (0,0)
 * to (0.005,0) is dropped.
 */
using System.Collections.Generic;
using System.Text;
using Quaneren.Conversion.Pdf.Dialog;

namespace Quaneren.Conversion.Pdf.Antlr
{
    public class TextPathBuilder : PathBuilder
    {
        private StringBuilder _path;

        public TextPathBuilder(ImportLayers importLayers,
            Dictionary<string, PdfLayerItem> layerMap, PdfLayerItem defaultLayer) : base(importLayers, layerMap, defaultLayer)
        {
            _path = new StringBuilder();
        }

        public override void Reset()
        {
            // A new buffer is made instead of clearing the old one, which drops all text recorded
            // before the reset.
            _path = new StringBuilder();

            base.Reset();
        }

        public override void Finish()
        {
        }


        public override void FillAndStrokePath(PdfFillRule fillRule)
        {
            _path = new StringBuilder();
            base.FillAndStrokePath(fillRule);
        }

        public override void StrokePath()
        {
            _path = new StringBuilder();
            base.StrokePath();
        }

        public override void FillPath(PdfFillRule fillRule)
        {
            _path = new StringBuilder();
            base.FillAndStrokePath(fillRule);
        }
        
        public override void AddBezier(System.Windows.Point controlPoint1, System.Windows.Point controlPoint2, System.Windows.Point endPoint)
        {
            _path.AppendLine($"Bezier: {_currentPoint} - {controlPoint1} - {controlPoint2} - {endPoint}");
            base.AddBezier(controlPoint1, controlPoint2, endPoint);
        }

        public override void LineTo(System.Windows.Point point)
        {
            // A dropped segment never reaches the base either, so the current point does not move.
            if (_currentPoint.DistanceTo(point) > _tolerance)
            {
                _path.AppendLine($"Line: {_currentPoint} - {point}");
                base.LineTo(point);
            }
        }
        
        public override void MoveTo(System.Windows.Point point)
        {
            // MoveTo is always recorded, even when the point equals the current point.
            _path.AppendLine($"Move to: {point}");
            base.MoveTo(point);
        }
    }
}
