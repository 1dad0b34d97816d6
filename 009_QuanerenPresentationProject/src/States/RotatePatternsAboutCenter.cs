using System;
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
    /// Represents the state of where a user rotates an object(s) on the <see cref="ProjectEditor.Canvas"/> about the center
    /// of the object(s).
    /// </summary>
    public sealed class RotatePatternsAboutCenter : CancelableState, IContinuousRenderState, IMouseCapturedState
    {
        /// <summary>
        /// Rotation angle backing field; set it only through Angle so the bitmap transform stays in
        /// step.
        /// </summary>
        private float _angle;

        /// <summary>
        /// Creates an instance of the <see cref="RotatePatternsAboutCenter"/> about a specified <see cref="Point2d"/>.
        /// </summary>
        /// <param name="clickPoint">
        ///     The <see cref="ProjectEditor.Canvas"/> <see cref="Point2d"/> associated with the mouse click that triggered
        ///     the 'Rotate' transform. 
        /// </param>
        public RotatePatternsAboutCenter(Point clickPoint, BitmapDescription bitmapDescription, Point2d center, Vector2 viewCenter, System.Action cancelAction)
            : base(cancelAction)
        {
            // Center is in model space and ViewCenter is the same point on the canvas; the preview
            // rotates about ViewCenter.
            ClickPoint = clickPoint;
            // The bitmap must exist, because setting Angle writes its Transform.
            BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
            Center = center;
            ViewCenter = viewCenter;
        }

        /// <summary>
        /// The <see cref="ProjectEditor.Canvas"/> <see cref="Point2d"/> associated with the mouse click that triggered
        /// the 'Rotate' transform.
        /// </summary>
        public Point ClickPoint { get; }

        /// <summary>
        /// The temporary bitmap of the patterns being rotated on the <see cref="ProjectEditor.Canvas"/>.
        /// </summary>
        public BitmapDescription BitmapDescription { get; }

        /// <summary>
        /// The point about which the pattern(s) are being rotated.
        /// </summary>
        public Point2d Center { get; }

        /// <summary>
        /// The <see cref="ProjectEditor.Canvas"/> <see cref="Vector2"/> where <see cref="Center"/> is located.
        /// </summary>
        public Vector2 ViewCenter { get; }

        /// <summary>
        /// The angle of rotation about <see cref="Center"/> of translating the collection of selected
        /// <see cref="ProjectEditor.Patterns"/> from their true position in signal location.
        /// </summary>
        public float Angle
        {
            get => _angle;
            set
            {
                _angle = value;
                // The angle is negated because screen and model rotation run in opposite senses.
                // With ViewCenter (100,50), the bitmap turns about that pixel and not the origin.
                // The whole transform is replaced each time, so angles do not add up.
                BitmapDescription.Transform = Matrix3x2.Rotation(-value, ViewCenter);
            }
        }

        /// <summary>
        /// Rotate cursor, shown again whenever the mouse is recaptured.
        /// </summary>
        public object RecaptureCursor => CursorsPlus.Rotate.Cursor;
    }
}
