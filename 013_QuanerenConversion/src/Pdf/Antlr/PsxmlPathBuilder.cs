/*
 * Builds an XML document of line and Bezier elements and writes it to a file, while passing every
 * call on to the base PathBuilder. Segments on importing layers are first kept in _path, each
 * tagged with a kind that comes from the layer tool's process type. A fill or stroke call moves
 * that buffer into the document, and NoOpPath or CancelCurrentPath throws it away. ResetOutput
 * writes the document header and Finish writes the closing tags and saves the file, so there
 * should be one Finish after each Reset.
 */
using System;
using System.IO;
using System.Text;
using Quaneren.Conversion.Pdf.Dialog;
using Quaneren.Core.Plotting;

namespace Quaneren.Conversion.Pdf.Antlr
{
    public class PsxmlPathBuilder : PathBuilder
    {
        private readonly string _fileName;
        private readonly StringBuilder _psxml;
        private readonly StringBuilder _path;

        public PsxmlPathBuilder(string fileName, ImportLayers importLayers, System.Collections.Generic.Dictionary<string, PdfLayerItem> layerMap, PdfLayerItem defaultLayer) : base(importLayers, layerMap, defaultLayer)
        {
            _fileName = fileName;
            // Sets the inherited tolerance for this builder.
            _tolerance = 0.01;
            _psxml = new StringBuilder();
            _path = new StringBuilder();

            // The header has to be written here, because Finish only appends the closing tags.
            ResetOutput();
        }

        public override void Reset()
        {
            ResetOutput();

            base.Reset();
        }

        private void ResetOutput()
        {
            _psxml.Clear();
            _psxml.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            _psxml.AppendLine("<project version=\"1.0\" xmlns=\"http://patterns.example/psxml\">");
            _psxml.AppendLine("  <pattern n=\"p1\">");

            // A new GUID is made on every reset, so two exports of the same drawing get different
            // pattern ids.
            var patternId = Guid.NewGuid();
            _psxml.AppendLine($"    <guid n=\"patternId\" d=\"{patternId}\" />");
            _psxml.AppendLine("    <st n=\"name\" d=\"Pattern1\" />");
            _psxml.AppendLine("    <v n=\"pos\" d=\"0,0\" />");

            _path.Clear();
        }

        public override void AddBezier(System.Windows.Point controlPoint1, System.Windows.Point controlPoint2, System.Windows.Point endPoint)
        {
            // The element is written before the base call and uses _currentPoint as the segment's
            // start; layers that are not importing add nothing to the buffer but still reach the
            // base.
            if (CurrentLayer.IsImporting)
            {
                _path.AppendLine("    <bez>");
                _path.AppendLine("      <e pt=\"" + ToolToLayerString(CurrentLayer.SelectedTool) + "\" />");
                // Invariant formatting keeps '.' as the decimal separator, so the commas between
                // coordinates stay unambiguous, as in "1.5,2 3,4".
                _path.AppendLine(FormattableString.Invariant($"      <va d=\"{_currentPoint.X},{_currentPoint.Y} {controlPoint1.X},{controlPoint1.Y} {controlPoint2.X},{controlPoint2.Y} {endPoint.X},{endPoint.Y}\" />"));
                _path.AppendLine("    </bez>");
            }

            base.AddBezier(controlPoint1, controlPoint2, endPoint);
        }

        public override void LineTo(System.Windows.Point point)
        {
            if (CurrentLayer.IsImporting)
            {
                _path.AppendLine("    <line>");
                _path.AppendLine("      <e pt=\"" + ToolToLayerString(CurrentLayer.SelectedTool) + "\" />");
                _path.AppendLine(FormattableString.Invariant($"      <va d=\"{_currentPoint.X},{_currentPoint.Y} {point.X},{point.Y}\" />"));
                _path.AppendLine("    </line>");
            }

            base.LineTo(point);
        }

        public override void Finish()
        {
            _psxml.AppendLine("  </pattern>");
            _psxml.AppendLine("</project>");
            // Creates or overwrites _fileName; the using block closes the writer.
            using (var stream = File.CreateText(_fileName))
            {
                stream.Write(_psxml);
            }
        }

        private void AddPathToPsxml()
        {
            // Moves the buffered segments into the document and empties the buffer for the next
            // path.
            _psxml.Append(_path);
            _path.Clear();
        }

        public override void FillAndStrokePath(PdfFillRule fillRule)
        {
            // The buffer is moved before the base call; NoOpPath and CancelCurrentPath drop it
            // instead.
            AddPathToPsxml();
            base.FillAndStrokePath(fillRule);
        }

        public override void FillPath(PdfFillRule fillRule)
        {
            AddPathToPsxml();
            base.FillPath(fillRule);
        }

        public override void StrokePath()
        {
            AddPathToPsxml();
            base.StrokePath();
        }

        public override void NoOpPath()
        {
            _path.Clear();
            base.NoOpPath();
        }

        public override void CancelCurrentPath()
        {
            _path.Clear();
            base.CancelCurrentPath();
        }

        /// <summary>
        /// Maps a process type to the element tag; an unknown type throws, and that stops the
        /// LineTo or AddBezier that asked for it.
        /// </summary>
        private static string ToolToLayerString(Tool tool)
        {
            switch (tool.ProcessType)
            {
                case ProcessType.Reference:
                    return "ref";
                case ProcessType.Blank:
                case ProcessType.Pen:
                case ProcessType.Drill:
                    return "mark";
                case ProcessType.Cut:
                    return "cut";
                case ProcessType.Plane:
                case ProcessType.Plow:
                case ProcessType.Tangential:
                    return "cut2";
                case ProcessType.CamCrease:
                    return "crease";
                default:
                    throw new ArgumentOutOfRangeException($"Unknown process type: {tool.ProcessType}");
            }
        }
    }
}
