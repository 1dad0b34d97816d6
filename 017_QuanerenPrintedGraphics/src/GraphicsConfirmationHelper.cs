/*
 * Finds printed fiducial circles in the table image, converts them to inches and matches them
 * against the pattern's design fiducials through a DesignNester, one image section at a time. The
 * constructor builds two pixel-to-inch mappings. _pixelToInchesTransform centers and flips Y and
 * is used for the found circles and for the conversion to table space. ImageTransform only scales
 * and is used to derive each section's canvas bounds. ProcessImage finds the circles, rebuilds
 * CurrentSections and stores a result on every section. ProcessFiducials iterates CurrentSections,
 * so sections must exist before it is called. RegenerateEntities turns one result into entities
 * according to the material type, and ConvertFromCanvasToTable moves those entities into table
 * coordinates.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Vision;
using Quaneren.Vision.ImageProcessing;
using Quaneren.Vision.OpenCVUtilities;
using Quaneren.Vision.Settings;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace Quaneren.PrintedGraphics
{
    public class GraphicsConfirmationHelper : IPrintedGraphicsHelper
    {
        /// <summary>
        /// Holds the design fiducials and the cut entities, and performs every match of found
        /// fiducials against the design.
        /// </summary>
        private readonly DesignNester _designNester;

        private readonly Point2d _imageSize;

        /// <summary>
        /// Maps image pixels to inches around the image center, with Y pointing up.
        /// </summary>
        private readonly Transform2d _pixelToInchesTransform;

        private readonly ITransformSource _affineTransformSource;

        /// <summary>
        /// Inch locations of circles that fell outside the margin on the last FindCirclesInImage
        /// call with IncludeMargin set. The list is only cleared on such a call.
        /// </summary>
        public List<Point2d> FilteredMarginPoints { get; } = new List<Point2d>();

        /// <summary>
        /// Smallest number of found fiducials that a processing result must have to be used by
        /// RegenerateEntities.
        /// </summary>
        private readonly int _minimumFoundFiducialsRequired;

        public GraphicsConfirmationHelper(
            Pattern pattern, 
            ToolMap toolMap,
            ReadOnlyDictionary<Layer, ToolReference> toolReferences,
            IPrintedGraphicsSettings settings, 
            ICalibrationSettings calibrationSettings, 
            ITransformSource affineTransformSource,
            Point2d? patternMasterFiducialLocation = null)
        {
            FiducialDiameter = PatternUtilities.GetFiducialDiameter(pattern);

            // This is a static assignment, so every user of VectorPointMatcher sees the diameter
            // from the most recently constructed helper.
            VectorPointMatcher.FiducialDiameter = FiducialDiameter;

            ToolMap = toolMap;
            Settings = settings;
            CalibrationSettings = calibrationSettings;
            _affineTransformSource = affineTransformSource;

            float tableScale = 1.0f / (float)VisionSystemConstants.PixelsPerInch;
            // Scale only, with no centering and no flip. SeparateImageIntoSections applies the
            // centering and the flip itself.
            ImageTransform = Matrix3x2.Scaling(tableScale, tableScale);

            _pixelToInchesTransform = new Transform2d();
            _imageSize = CvUtilities.ImageSizeInPixels(PrintedGraphicsConstants.ImageFilePath);
            // If the image size cannot be read, the centering step is skipped and only the scale
            // is applied.
            if (_imageSize != Point2d.InvalidPoint)
            {
                _pixelToInchesTransform.Translate(
                    -_imageSize.X / 2.0, 
                    -_imageSize.Y / 2.0);
            }

            // The Y scale is negative because image rows grow downward while canvas Y grows
            // upward.
            _pixelToInchesTransform.Scale(
                1.0 / VisionSystemConstants.PixelsPerInch,
                -1.0 / VisionSystemConstants.PixelsPerInch);

            var fiducialCenters = PatternUtilities.GetFiducialCenters(pattern);
            var entities = PatternUtilities.GetCutPaths(pattern, toolReferences);
            PatternHasMasterFiducial = fiducialCenters.Any(f => f.IsMaster);

            IReadOnlyList<FiducialLocation> designLocations;
            // The external master location is appended only when one is supplied and the pattern
            // has no master of its own. A pattern's own master always takes precedence.
            if (patternMasterFiducialLocation.HasValue && !PatternHasMasterFiducial)
            {
                // If there isn't a master fiducial in the pattern, but one was specified as part of
                // a parent pattern or other coordinate scheme, then add it to the list of design fiducial
                // locations
                PatternPartOfMasterFiducialPattern = true;
                designLocations = fiducialCenters.Concat(new[] { new FiducialLocation(patternMasterFiducialLocation.Value, true) }).ToList();
            }
            else
            {
                PatternPartOfMasterFiducialPattern = false;
                designLocations = fiducialCenters;
            }

            // Must come before the next line, because PdfFiducialCount reads from _designNester.
            _designNester = new DesignNester(designLocations, new EntityCollection(entities));

            // Allows a percentage of missed fiducials, rounded down. For example, 20 fiducials
            // with AllowedPercentageMissed 12 gives floor(2.4) = 2, so 18 are required.
            _minimumFoundFiducialsRequired = PdfFiducialCount - (int)Math.Floor((settings.AllowedPercentageMissed / 100.0) * PdfFiducialCount);
        }

        public bool PatternPartOfMasterFiducialPattern { get; }

        public bool PatternHasMasterFiducial { get; }

        public Matrix3x2 ImageTransform { get; }

        public double FiducialDiameter { get; }

        public ToolMap ToolMap { get; }

        public IPrintedGraphicsSettings Settings { get; }

        public ICalibrationSettings CalibrationSettings { get; }

        /// <summary>
        /// Null until SeparateImageIntoSections runs. A foreach over it before then throws
        /// NullReferenceException.
        /// </summary>
        public IReadOnlyList<ImageSection> CurrentSections { get; private set; }

        public int PdfFiducialCount => _designNester.DesignFiducials.Count;

        public IReadOnlyCollection<ProcessedFiducialResult> ProcessFiducials(IReadOnlyList<FiducialLocation> fiducialLocations)
        {
            var processResults = new List<ProcessedFiducialResult>();
            foreach (var section in CurrentSections)
            {
                // Sections are chosen by OriginalLocation, which for master fiducials is the
                // offset-shifted position.
                var locations = fiducialLocations.Where(f => section.CanvasBoundsContain(f.OriginalLocation)).ToList();
                // Sections that contain no locations are skipped and keep their previous
                // LastProcessingResult. ProcessImage, by contrast, processes empty sections as
                // well.
                if (locations.Any())
                {
                    var result = _designNester.ProcessFiducials(
                        locations,
                        _minimumFoundFiducialsRequired);
                    section.LastProcessingResult = result;
                    processResults.Add(result);
                }
            }
            return processResults;
        }

        /// <summary>
        /// Find the fiducials as they are printed in the table image
        /// </summary>
        public IReadOnlyList<ImageCircleLocation> FindCirclesInImage()
        {
            var diameter = FiducialDiameter;
            // The lower bound is fixed at 75% of the diameter, while the upper bound comes from
            // the settings. For a diameter of 0.4 and a tolerance of 10, circles from 0.3 to 0.44
            // are accepted.
            var minDiameter = diameter - diameter * 0.25;
            var maxDiameter = diameter + diameter * (Settings.MaximumTolerancePercentage / 100.0);
            var circleFinder = new CircleFinder(PrintedGraphicsConstants.ImageFilePath, diameter, minDiameter, maxDiameter, VisionSystemConstants.PixelsPerInch);
            var points = circleFinder
                .FindCircles()
                .Select(p => new ImageCircleLocation(p, _pixelToInchesTransform.Transform(p)))
                .ToList();

            if (Settings.IncludeMargin)
            {
                FilteredMarginPoints.Clear();
                var marginBounds = new RectangularBounds(Settings.MarginStartPoint.ToPoint(), Settings.MarginEndPoint.ToPoint());
                // Iterating backwards keeps RemoveAt from shifting entries that have not been
                // visited yet.
                for (var i = points.Count - 1; i >= 0; i--)
                {
                    if (!marginBounds.Contains(points[i].InchesLocation))
                    {
                        FilteredMarginPoints.Add(points[i].InchesLocation);
                        points.RemoveAt(i);
                    }
                }
            }

            return points;
        }

        public void SeparateImageIntoSections(IReadOnlyList<double> xSeparators, IReadOnlyList<double> ySeparators)
        {
            var sections = new List<ImageSection>();
            // Separators are pixel coordinates, and the outer sections reach the image edges. With
            // one x separator and two y separators the image splits into 2 × 3 = 6 sections. For
            // example, xSeparators [1000] on a 2000-pixel-wide image gives the columns 0–1000 and
            // 1000–2000.
            for (var xi = 0; xi < xSeparators.Count + 1; xi++)
            {
                for (var yi = 0; yi < ySeparators.Count + 1; yi++)
                {
                    var left = (int)Math.Floor(xi == 0 ? 0 : xSeparators[xi - 1]);
                    var top = (int)Math.Floor(yi == 0 ? 0 : ySeparators[yi - 1]);
                    var right = (int)Math.Floor(xi >= xSeparators.Count ? _imageSize.X : xSeparators[xi]);
                    var bottom = (int)Math.Floor(yi >= ySeparators.Count ? _imageSize.Y : ySeparators[yi]);

                    var pixelBounds = new Rectangle(left, top, right - left, bottom - top);

                    var topLeftTransformed = Matrix3x2.TransformPoint(ImageTransform, new Vector2(left, top));
                    var bottomRightTransformed = Matrix3x2.TransformPoint(ImageTransform, new Vector2(right, bottom));
                    var imageSizeTransformed = Matrix3x2.TransformPoint(ImageTransform, new Vector2((float)_imageSize.X, (float)_imageSize.Y));
                    var transformCenterX = imageSizeTransformed.X * 0.5;
                    var transformCenterY = imageSizeTransformed.Y * 0.5;
                    // Converts the pixel corners to inches, subtracts half the image size and
                    // flips Y, so the bottom pixel edge becomes the minimum Y. Suppose 100 pixels
                    // per inch and a 2000×1000 image. The section from (0,0) to (1000,1000) scales
                    // to (0,0)–(10,10) around a center of (10,5), giving the corners (-10,-5) and
                    // (0,5).
                    var tlPoint = new Point2d(topLeftTransformed.X - transformCenterX, transformCenterY - bottomRightTransformed.Y);
                    var brPoint = new Point2d(bottomRightTransformed.X - transformCenterX, transformCenterY - topLeftTransformed.Y);
                    var canvasBounds = new RectangularBounds(tlPoint, brPoint);

                    sections.Add(new ImageSection(canvasBounds, pixelBounds));
                }
            }
            // Replaces the previous sections, which discards their stored results.
            CurrentSections = sections;
        }
        
        public void ProcessImage(
            IReadOnlyList<double> xSeparators,
            IReadOnlyList<double> ySeparators, 
            MasterFiducialLocations masterFiducialLocations)
        {
            var circlesInImage = FindCirclesInImage();
            SeparateImageIntoSections(xSeparators, ySeparators);
            foreach (var section in CurrentSections)
            {
                var points = circlesInImage
                    .Where(p =>
                    {
                        var bounds = section.PixelBounds;
                        // The pixel location is truncated to an integer. Rectangle.Contains
                        // excludes the right and bottom edges, so a circle on a separator line
                        // belongs only to the section to its right or below it.
                        return bounds.Contains((int)p.PixelLocation.X, (int)p.PixelLocation.Y);
                    })
                    .ToList();
                IReadOnlyList<FiducialLocation> locations;
                if (points.Any())
                {
                    // For each fiducial location found in the image, check for associated master fiducial
                    // locations in this table section.
                    locations = points.Select(p => new FiducialLocation(p.InchesLocation))
                        .Concat(masterFiducialLocations.Locations
                            .Where(l => section.CanvasBoundsContain(
                                masterFiducialLocations.GetOriginalLocation(l)))
                            .Select(l => new FiducialLocation(
                                l,
                                isMasterFid: true,
                                originalLocation: masterFiducialLocations.GetOriginalLocation(l))))
                        .ToList();
                }
                else
                {
                    // The empty list is still processed, so every section ends up with a fresh
                    // result.
                    locations = new List<FiducialLocation>();
                }
                var result = _designNester.ProcessFiducials(
                    locations, 
                    _minimumFoundFiducialsRequired);
                section.LastProcessingResult = result;
            }
        }

        public TransformedEntityCollection RegenerateEntities(ProcessedFiducialResult processResult)
        {
            // Returns null when too few fiducials were found, so callers must check for null.
            if (!processResult.HasRequiredFiducialCount(_minimumFoundFiducialsRequired))
            {
                return null;
            }

            switch(Settings.MaterialType)
            {
                case MaterialType.Flexible:
                    return _designNester.GetTableEntitiesOnFlexibleMaterial(processResult);
                case MaterialType.Rigid:
                    return _designNester.GetTableEntitiesOnRigidMaterial(processResult);
                case MaterialType.Strict:
                    return _designNester.GetTableEntitiesOnStrictMaterial(processResult);
                default:
                    // Any material type other than the three handled above throws.
                    throw new ArgumentOutOfRangeException(nameof(Settings.MaterialType), Settings.MaterialType, null);
            }
        }

        public void ConvertFromCanvasToTable(TransformedEntityCollection entities)
        {
            entities.TransformEntities(GetCurrentEntityToTableTransform(), false);
        }

        /// <summary>
        /// Get the current entity to table transform. This will provide the appropriate transform
        /// to use to convert from an original printed graphics center origin coordinate space to
        /// a space that matches the table position/DMC coordinate space.
        /// </summary>
        public Transform2d GetCurrentEntityToTableTransform()
        {
            // The affine transform is read anew on every call, so the result follows the current
            // transform source.
            var t = _affineTransformSource.GetTransform().Transform;
            var conversion = new Transform2d(_pixelToInchesTransform);
            // The inverted conversion maps centered canvas inches back to image pixels. The affine
            // transform t is then combined onto it through PushMatrix and PreMultiply.
            conversion.Inverse();

            var combined = new Transform2d(conversion);
            combined.PushMatrix(t.Data);
            combined.PreMultiply();

            return combined;
        }

        public Point2d GetPrintedGraphicsOriginPoint()
        {
            var transform = GetCurrentEntityToTableTransform();
            // Mapping table zero through the inverse gives the canvas-space point that lands on
            // the table origin.
            transform.Inverse();
            return transform.Transform(Point2d.Zero);
        }
    }
}
