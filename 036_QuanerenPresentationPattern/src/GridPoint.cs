/*
 * Represents a snappable interactive point at a fixed position that reports itself as a Guide snap
 * property. It has no parent visual, cursor, label or render descriptions, and its index and T
 * value are placeholders.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.Properties;
using SharpDX;

namespace Quaneren.Presentation.Pattern
{
    public class GridPoint : IInteractivePoint
    {
        #region Properties
        /// <summary>
        /// Visible by default, and unlike the other members it can be changed after construction.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        #endregion

        #region Constructor
        public GridPoint(Point2d position)
        {
            Position = position;
        }
        #endregion

        public EntityVisualBuilder ParentVisual => null;

        /// <summary>
        /// Reports the same property as GuidePoint, so code checking Property cannot tell the two
        /// apart.
        /// </summary>
        public Enum Property => SnapPointProperty.Guide;

        public Point2d Position { get; }

        public double PositionTValue => 0;

        /// <summary>
        /// Because this is false, the zero PositionTValue carries no meaning.
        /// </summary>
        public bool HasPositionTValue => false;

        public int Priority => 0;

        /// <summary>
        /// -1 means the point is not tied to an index in any entity's point list.
        /// </summary>
        public int PointIndex => -1;

        public string PointLabel => null;

        public bool CanSnap => true;

        public System.Windows.Input.Cursor Cursor => null;

        public IEnumerable<RenderDescription> RenderDescriptions => null;

        public IEnumerable<RenderDescription> HoverDetectableRenderDescriptions => null;

        public Vector2 ViewSpaceDisplacement => Vector2.Zero;
    }
}
