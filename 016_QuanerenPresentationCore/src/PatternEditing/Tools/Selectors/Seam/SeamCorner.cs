/*
 * Describes a point where two entity visuals meet, which endpoints of each meet there, and the two
 * hidden interactive handles drawn at that point. GetCorner compares the endpoints of both
 * entities within a 0.001 tolerance. On the first match it builds the corner, using MakeHandles
 * for the handles, and MakeHandles uses MakeEllipse for their shapes. Two corners are equal when
 * their points lie within the same tolerance.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Quaneren.Core;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core.VisualModel;
    using Quaneren.Presentation.Core.VisualModel.Handles;

    #endregion

    public class SeamCorner : IEquatable<SeamCorner>
    {
        #region Construction

        public SeamCorner(EntityVisual visual1, EntityVisual visual2, Point2d point, JoinStyle joinStyle, IEnumerable<InteractiveHandle> handles)
        {
            Visual1 = visual1;
            Visual2 = visual2;
            Point = point;
            JoinStyle = joinStyle;
            // ToList runs the MakeHandles iterator once, so the handle shapes are created,
            // registered with the canvas and hidden a single time. The read-only wrapper keeps
            // callers from changing the list.
            Handles = handles.ToList().AsReadOnly();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// The negative margin of half the size centers the ellipse on the transformed position;
        /// for a 14 by 14 ellipse the margin is -7, -7.
        /// </summary>
        private static Shape MakeEllipse(Point2d position, Size size)
        {
            return new Ellipse
                   {
                       Width = size.Width,
                       Height = size.Height,
                       Margin = new Thickness(-0.5*size.Width, -0.5*size.Height, 0, 0),
                       RenderTransform = CanvasManager.MakeMatrixTransform(position),
                       SnapsToDevicePixels = true
                   };
        }

        private static IEnumerable<InteractiveHandle> MakeHandles(IToolHost host, Point2d position, GeometryPointType pointType)
        {
            // Both sizes use the default handle width for width and height, so the shapes are
            // circles. The ring is 6 units wider than the dot; a width of 8 gives a 14 by 14 ring.
            Size backdropSize = new Size(GeometryHandle.DefaultSize.Width + 6.0, GeometryHandle.DefaultSize.Width + 6.0);
            Size handleSize = new Size(GeometryHandle.DefaultSize.Width, GeometryHandle.DefaultSize.Width);
            Shape backdropShape = MakeEllipse(position, backdropSize);
            Shape handleShape = MakeEllipse(position, handleSize);
            backdropShape.Fill = Brushes.White;
            backdropShape.Stroke = Brushes.Black;
            handleShape.Fill = Brushes.LightGray;
            InteractiveHandle backdrop = new InteractiveHandle(SeamCornerHandleProperty.Ring, pointType, position, backdropShape, backdropSize);
            InteractiveHandle handle = new InteractiveHandle(SeamCornerHandleProperty.Dot, pointType, position, handleShape, handleSize);
            host.CanvasManager.UpdateHandleDisplay(backdrop);
            host.CanvasManager.UpdateHandleDisplay(handle);
            backdrop.SetCursor(Cursors.Hand);
            handle.SetCursor(Cursors.Hand);
            // Both handles are hidden when created, and the ring is yielded before the dot.
            backdrop.Hide();
            handle.Hide();
            yield return backdrop;
            yield return handle;
        }

        /// <summary>
        /// Both visuals must wrap continuous entities, since the casts throw otherwise. The checks
        /// run in a fixed order and the first endpoint pair within 0.001 wins: if entity1's start
        /// touches both ends of entity2, StartToEnd is chosen over StartToStart. Point and point
        /// type always describe entity1's endpoint. Returns null when no endpoints meet.
        /// </summary>
        public static SeamCorner GetCorner(IToolHost host, EntityVisual visual1, EntityVisual visual2)
        {
            Quaneren.Core.Entities.ContinuousEntity entity1 = (Quaneren.Core.Entities.ContinuousEntity)visual1.Entity;
            Quaneren.Core.Entities.ContinuousEntity entity2 = (Quaneren.Core.Entities.ContinuousEntity)visual2.Entity;
            
            if (entity1.Start.IsWithinCircle(entity2.End, 0.001))
            {
                return new SeamCorner(visual1, visual2, entity1.Start, JoinStyle.StartToEnd, MakeHandles(host, entity1.Start, GeometryPointType.Start));
            }
            if (entity1.Start.IsWithinCircle(entity2.Start, 0.001))
            {
                return new SeamCorner(visual1, visual2, entity1.Start, JoinStyle.StartToStart, MakeHandles(host, entity1.Start, GeometryPointType.Start));
            }
            if (entity1.End.IsWithinCircle(entity2.End, 0.001))
            {
                return new SeamCorner(visual1, visual2, entity1.End, JoinStyle.EndToEnd, MakeHandles(host, entity1.End, GeometryPointType.End));
            }
            if (entity1.End.IsWithinCircle(entity2.Start, 0.001))
            {
                return new SeamCorner(visual1, visual2, entity1.End, JoinStyle.EndToStart, MakeHandles(host, entity1.End, GeometryPointType.End));
            }
            return null;
        }

        #endregion

        #region Properties

        public EntityVisual Visual1
        {
            get;
            private set;
        }

        public EntityVisual Visual2
        {
            get;
            private set;
        }

        public Point2d Point
        {
            get;
            private set;
        }

        public JoinStyle JoinStyle
        {
            get;
            private set;
        }

        public ReadOnlyCollection<InteractiveHandle> Handles
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Only the corner points are compared, within 0.001. Visuals, join style and handles are
        /// ignored, so two corners at the same spot are equal whatever entities meet there. other
        /// must not be null.
        /// </summary>
        public bool Equals(SeamCorner other)
        {
            return Point.IsWithinCircle(other.Point, 0.001);
        }
    }
}
