using System;
using System.Collections.Generic;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using Point = System.Windows.Point;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state of where a user rotates an object(s) on the <see cref="ProjectEditor.Canvas"/> about the individual centroid
    /// of each object.
    /// </summary>
    public sealed class RotatePatternsAboutCentroid : CancelableState, IContinuousRenderState, IMouseCapturedState
    {
        /// <summary>
        /// Backing field for Angle; assign through the property so every bitmap transform is
        /// refreshed.
        /// </summary>
        private float _angle;

        /// <summary>
        /// Creates an instance of the <see cref="RotatePatternsAboutCentroid"/> about a specified <see cref="Point2d"/>.
        /// </summary>
        /// <param name="clickPoint">
        ///     The <see cref="ProjectEditor.Canvas"/> <see cref="Point2d"/> associated with the mouse click that triggered
        ///     the 'Rotate' transform. 
        /// </param>
        public RotatePatternsAboutCentroid(Point clickPoint, IDictionary<BitmapDescription, Vector2> bitmapDescriptions, System.Action cancelAction)
            : base(cancelAction)
        {
            // Each bitmap is paired with its own canvas pivot, so the patterns turn in place and
            // not about one shared point.
            ClickPoint = clickPoint;
            // Rejects a null dictionary, since Angle iterates it. An empty dictionary is allowed
            // and leaves the setter with nothing to update.
            BitmapDescriptions = bitmapDescriptions ?? throw new ArgumentNullException(nameof(bitmapDescriptions));
        }

        /// <summary>
        /// The <see cref="ProjectEditor.Canvas"/> <see cref="Point2d"/> associated with the mouse click that triggered
        /// the 'Rotate' transform.
        /// </summary>
        public Point ClickPoint { get; }

        /// <summary>
        /// The temporary bitmaps of the patterns being rotated on the <see cref="ProjectEditor.Canvas"/>.
        /// </summary>
        public IDictionary<BitmapDescription, Vector2> BitmapDescriptions { get; }

        /// <summary>
        /// The angle of rotation about the individual centroids of each bitmap in
        /// <see cref="BitmapDescriptions"/> of translating the collection of selected <see cref="ProjectEditor.Patterns"/> 
        /// from their true position in signal location.
        /// </summary>
        public float Angle
        {
            get => _angle;
            set
            {
                _angle = value;
                // Every bitmap gets the same negated angle about its own pivot. Each transform is
                // replaced and not composed, so setting 30 and then 45 leaves 45.
                foreach (var description in BitmapDescriptions)
                    description.Key.Transform = Matrix3x2.Rotation(-value, description.Value);
            }
        }
        /// <summary>
        /// Rotate cursor, shown again on recapture, matching rotation about the center.
        /// </summary>
        public object RecaptureCursor => CursorsPlus.Rotate.Cursor;
    }
}
