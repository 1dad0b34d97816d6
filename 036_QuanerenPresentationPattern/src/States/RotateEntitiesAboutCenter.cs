/*
 * State for rotating entities about a shared center while the mouse is captured. It keeps either
 * one bitmap for all the entities or one bitmap per key, along with the world and view centers and
 * a RotationVisual. Setting Angle pushes the matching transforms into the bitmaps and redraws the
 * visual, so Angle is the only input that changes what is drawn. ViewStrokeWidth has to be set
 * before Angle is assigned, because the setter reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using Point = System.Windows.Point;
using Vector2 = SharpDX.Vector2;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class RotateEntitiesAboutCenter : CancelableState, IContinuousRenderState, IMouseCapturedState, IRotationVisualProvider
    {
        /// <summary>
        /// Single-bitmap form: BitmapDescriptions stays null, which sends the Angle setter down the
        /// single-transform branch.
        /// </summary>
        public RotateEntitiesAboutCenter(Canvas canvas, Point startPoint, ReadOnlyCollection<Entity> entities,
            BitmapDescription bitmapDescription, Point2d originalCenter, Point2d center, Vector2 viewCenter,
            double backgroundPhotoRotation, RotationVisual rotationVisual, System.Action cancelAction)
            : base(cancelAction)
        {
            Canvas = canvas;
            StartPoint = startPoint;
            Entities = entities;
            BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
            OriginalCenter = originalCenter;
            Center = center;
            ViewCenter = viewCenter;
            BackgroundPhotoRotation = backgroundPhotoRotation;
            RotationVisual = rotationVisual;
        }

        /// <summary>
        /// Per-key form: BitmapDescription stays null, so the setter walks the dictionary, and keys
        /// that are BarcodeEntity instances get their own handling.
        /// </summary>
        public RotateEntitiesAboutCenter(Canvas canvas, Point startPoint, ReadOnlyCollection<Entity> entities,
            IDictionary<object, BitmapDescription> bitmapDescriptions, Point2d originalCenter, Point2d center, Vector2 viewCenter,
            double backgroundPhotoRotation, RotationVisual rotationVisual, System.Action cancelAction)
            : base(cancelAction)
        {
            Canvas = canvas;
            StartPoint = startPoint;
            Entities = entities;
            BitmapDescriptions = bitmapDescriptions ?? throw new ArgumentNullException(nameof(bitmapDescriptions));
            OriginalCenter = originalCenter;
            Center = center;
            ViewCenter = viewCenter;
            BackgroundPhotoRotation = backgroundPhotoRotation;
            RotationVisual = rotationVisual;
        }

        public Canvas Canvas { get; }

        public Point StartPoint { get; }

        public ReadOnlyCollection<Entity> Entities { get; }

        public BitmapDescription BitmapDescription { get; }

        public IDictionary<object, BitmapDescription> BitmapDescriptions { get; }

        public float Angle
        {
            get { return _angle; }
            set
            {
                _angle = value;
                // The null test picks the branch, and each constructor sets exactly one of the two
                // bitmap properties; the view transform uses the negated angle about ViewCenter.
                if (BitmapDescription != null)
                {
                    BitmapDescription.Transform = Matrix3x2.Rotation(-value, ViewCenter);
                }
                else
                {
                    foreach (var kvp in BitmapDescriptions)
                    {
                        // Barcodes are moved, not turned. The barcode's world center is rotated
                        // about Center, both centers are mapped to view space, and the bitmap is
                        // translated by the difference. For example, with center (0,0), a barcode
                        // at (10,0) and angle π, the rotated center is (-10,0), so the shift is
                        // view(-10,0) minus view(10,0).
                        if (kvp.Key is BarcodeEntity barcode)
                        {
                            var rotatedCenter = barcode.Center.RotateAbout(Center, value);
                            var rotatedViewPoint = Canvas.Viewer.GetViewPoint(rotatedCenter.ToVector2());
                            var originalViewPoint = Canvas.Viewer.GetViewPoint(barcode.Center.ToVector2());
                            kvp.Value.Transform = Matrix3x2.Translation(rotatedViewPoint - originalViewPoint);
                        }
                        else
                        {
                            kvp.Value.Transform = Matrix3x2.Rotation(-value, ViewCenter);
                        }
                    }
                }
                // The visual is drawn at OriginalCenter rather than Center, with its current
                // radius and the latest ViewStrokeWidth.
                RotationVisual.Update(value, OriginalCenter, RotationVisual.Parameters.Radius, ViewStrokeWidth);
            }
        }

        public Point2d OriginalCenter { get; }

        public Point2d Center { get; }

        public Vector2 ViewCenter { get; }
        /// <summary>
        /// BackgroundPhotoRotation is only stored by this class.
        /// </summary>
        public double BackgroundPhotoRotation { get; }
        public RotationVisual RotationVisual { get; }

        /// <summary>
        /// Read on every Angle assignment, so a changed width is not drawn until Angle is set
        /// again.
        /// </summary>
        public float ViewStrokeWidth { get; set; }

        /// <summary>
        /// Cursor offset from StartPoint in view units, as a SharpDX vector.
        /// </summary>
        public Vector2 GetDisplacement(Point point)
        {
            return (point - StartPoint).ToVector2();
        }

        public object RecaptureCursor => CursorsPlus.Rotate.Cursor;

        private float _angle;
    }
}
