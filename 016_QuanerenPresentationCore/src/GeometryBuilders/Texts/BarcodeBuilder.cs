/*
 * Turns a barcode entity into a WPF path. When PrintWithText is set, the path is drawn from the
 * entity's absolute primitives. Otherwise the path is the closed outline of the barcode's bounding
 * points, and when the text is not empty it is filled with a QR code image rendered from that
 * text. Only the figure and geometry methods are supported, and the segment methods throw.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.VisualModel;
using QRCoder;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Core.GeometryBuilders.Texts
{
    internal sealed class BarcodeBuilder : GeometryBuilder, IGeometryBuilder
    {
        private readonly BarcodeEntity _entity;

        public BarcodeBuilder(BarcodeEntity entity, IToolMapSource toolMapSource) : base(entity, toolMapSource)
        {
            _entity = entity;
        }

        public PathSegment MakeSegment()
        {
            throw new System.NotSupportedException();
        }

        public IEnumerable<PathSegment> MakeSegments()
        {
            throw new System.NotSupportedException();
        }

        public PathFigure MakeFigure()
        {
            // The first bounding point starts the figure, the rest form one polyline, and the
            // figure is closed. An empty point list makes points[0] throw.
            var points = new List<Point2d>(_entity.BarcodeBoundingPointsAbsolute);

            var segments = new List<PathSegment>
            {
                new PolyLineSegment(
                    points.Skip(1).Select(ToPoint),
                    true)
            };

            return new PathFigure(ToPoint(points[0]), segments, true);
        }

        public IEnumerable<PathFigure> MakeFigures()
        {
            yield return MakeFigure();
        }

        public Geometry MakeGeometry()
        {
            return new PathGeometry(MakeFigures(), FillRule.Nonzero, new MatrixTransform());
        }

        private Geometry MakeBarcodeWithTextGeometry()
        {
            return new PathGeometry(
                GeometryBuilder.GetPrimitiveFigures(_entity.AbsolutePrimitives, ToolMapSource),
                FillRule.Nonzero,
                new MatrixTransform());
        }

        public Path Make()
        {
            Brush barcodeFill = Brushes.Transparent;
            Geometry geometry = null;
            if (_entity.PrintWithText)
            {
                geometry = MakeBarcodeWithTextGeometry();
            }
            else
            {
                geometry = MakeGeometry();
                // With empty text, no QR image is made and the fill stays transparent, so only the
                // outline shows.
                if (_entity.Text.Length > 0)
                {
                    QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
                    // Error correction level Q. GetGraphic(10) draws each QR module as 10 pixels.
                    QRCodeData qrCodeData = qrGenerator.CreateQrCode(_entity.Text, QRCodeGenerator.ECCLevel.Q);
                    QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
                    Bitmap qrCodeImage = qrCode.GetGraphic(10);

                    // Rotate180FlipX has the same net effect as a vertical flip of the bitmap.
                    qrCodeImage.RotateFlip(RotateFlipType.Rotate180FlipX);

                    BitmapImage bitmapImage = BitmapToImageSource.Converter.BitmapToBitmapImage(qrCodeImage);

                    // By default, an ImageBrush stretches the image to fill the path's bounds, so
                    // the QR code covers the bounding outline.
                    barcodeFill = new ImageBrush()
                    {
                        ImageSource = bitmapImage
                    };
                }
            }

            return new Path()
            {
                Data = geometry,
                Fill = barcodeFill,
                Stroke = ToolBrush,
                StrokeThickness = 1,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round
            };
        }
    }
}
