/*
 * Represents a snappable interactive point that belongs to a parent visual but has no snap
 * property or render descriptions. Unlike GuidePoint and GridPoint, it shows a hand cursor, uses
 * an empty label instead of null, and starts hidden.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;

namespace Quaneren.Presentation.Pattern
{
    public class PhantomInteractivePoint : IInteractivePoint
    {
        #region Constructor
        public PhantomInteractivePoint(EntityVisualBuilder parentVisual, Point2d position)
        {
            ParentVisual = parentVisual;
            Position = position;
        }
        #endregion

        public EntityVisualBuilder ParentVisual { get; }

        /// <summary>
        /// Null, so this point carries no snap property category.
        /// </summary>
        public Enum Property => null;

        public Point2d Position { get; }

        public double PositionTValue => 0;

        public bool HasPositionTValue => false;

        public int Priority => 0;

        public int PointIndex => -1;

        /// <summary>
        /// Empty string rather than null.
        /// </summary>
        public string PointLabel => string.Empty;

        public bool CanSnap => true;

        public Cursor Cursor => Cursors.Hand;

        public IEnumerable<RenderDescription> RenderDescriptions => null;

        public IEnumerable<RenderDescription> HoverDetectableRenderDescriptions => null;

        /// <summary>
        /// Defaults to false, so the point is hidden until a caller sets it.
        /// </summary>
        public bool IsVisible { get; set; }

        public Vector2 ViewSpaceDisplacement => Vector2.Zero ;
    }
}
