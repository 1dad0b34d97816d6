/*
 * Represents a snappable interactive point at a fixed position that reports itself as a Guide snap
 * property. It has the same members and values as GridPoint: no parent visual, cursor, label or
 * render descriptions, and an index of -1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.Properties;
using SharpDX;

namespace Quaneren.Presentation.Pattern
{
    public class GuidePoint : IInteractivePoint
    {
        #region Properties
        /// <summary>
        /// Visible by default, and it can be changed afterwards.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        #endregion

        #region Constructor
        public GuidePoint(Point2d position)
        {
            Position = position;
        }
        #endregion

        public EntityVisualBuilder ParentVisual => null;

        public Enum Property => SnapPointProperty.Guide;

        public Point2d Position { get; }

        public double PositionTValue => 0;

        /// <summary>
        /// Because this is false, consumers should ignore PositionTValue.
        /// </summary>
        public bool HasPositionTValue => false;

        public int Priority => 0;

        public int PointIndex => -1;

        public string PointLabel => null;

        public bool CanSnap => true;

        public Cursor Cursor => null;

        /// <summary>
        /// Both render description properties return null rather than an empty sequence, so callers
        /// must check for null before enumerating.
        /// </summary>
        public IEnumerable<RenderDescription> RenderDescriptions => null;

        public IEnumerable<RenderDescription> HoverDetectableRenderDescriptions => null;

        public Vector2 ViewSpaceDisplacement => Vector2.Zero;
    }
}
