/*
 * State for rotating entities where each bitmap turns about its own view-space pivot; setting
 * Angle rewrites every bitmap transform and redraws the RotationVisual around Center, reading
 * ViewStrokeWidth at that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using Point = System.Windows.Point;
using Vector2 = SharpDX.Vector2;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class RotateEntitiesAboutCentroid : CancelableState, IContinuousRenderState, IMouseCapturedState,
        IRotationVisualProvider
    {
        public RotateEntitiesAboutCentroid(Point startPoint, ReadOnlyCollection<Entity> entities,
            IDictionary<BitmapDescription, Vector2> bitmapDescriptions, Point2d center,
            RotationVisual rotationVisual, System.Action cancelAction)
            : base(cancelAction)
        {
            StartPoint = startPoint;
            // Unlike the center variant, this constructor also rejects null entities.
            Entities = entities ?? throw new ArgumentNullException(nameof(entities));
            BitmapDescriptions = bitmapDescriptions ?? throw new ArgumentNullException(nameof(bitmapDescriptions));
            Center = center;
            RotationVisual = rotationVisual;
        }

        public Point StartPoint { get; }

        public ReadOnlyCollection<Entity> Entities { get; }

        /// <summary>
        /// Maps each bitmap to the view point it rotates about, so different bitmaps can pivot
        /// around different points.
        /// </summary>
        public IDictionary<BitmapDescription, Vector2> BitmapDescriptions { get; }

        public float Angle
        {
            get { return _angle; }
            set
            {
                _angle = value;
                // Each transform is replaced, not composed, so assigning the same angle twice
                // gives the same result; for example, angle 0.5 rotates each bitmap by -0.5 about
                // its own pivot.
                foreach (var kvp in BitmapDescriptions)
                {
                    kvp.Key.Transform = Matrix3x2.Rotation(-value, kvp.Value);
                }
                RotationVisual.Update(value, Center, RotationVisual.Parameters.Radius, ViewStrokeWidth);
            }
        }

        public Point2d Center { get; }

        public RotationVisual RotationVisual { get; }

        public float ViewStrokeWidth { get; set; }

        /// <summary>
        /// Offset of the cursor from StartPoint, converted to a SharpDX vector.
        /// </summary>
        public Vector2 GetDisplacement(Point point)
        {
            return (point - StartPoint).ToVector2();
        }

        public object RecaptureCursor => CursorsPlus.Rotate.Cursor;

        private float _angle;
    }
}
