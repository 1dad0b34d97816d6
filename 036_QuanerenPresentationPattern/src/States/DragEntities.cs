/*
 * Mouse-captured, continuously rendered state for dragging entities: it keeps the grab point, the
 * entities, the interactive point and the bitmap being moved, and measures the cursor's
 * displacement from the start point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using Point = System.Windows.Point;
using Vector2 = SharpDX.Vector2;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class DragEntities : CancelableState, IContinuousRenderState, IMouseCapturedState
    {
        public DragEntities(IInteractivePoint interactivePoint, Point startPoint, IEnumerable<Entity> entities, BitmapDescription bitmapDescription, System.Action cancelAction)
            : base(cancelAction)
        {
            InteractivePoint = interactivePoint;
            StartPoint = startPoint;
            // A List argument is wrapped rather than copied, so later edits to that list show
            // through Entities; any other sequence is copied once.
            Entities = (entities as List<Entity> ?? entities.ToList()).AsReadOnly();
            BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
        }

        public IInteractivePoint InteractivePoint { get; }
        public Point StartPoint { get; set; }
        public ReadOnlyCollection<Entity> Entities { get; }
        public BitmapDescription BitmapDescription { get; set; }

        /// <summary>
        /// Displacement is the cursor minus StartPoint, converted to a SharpDX vector: start
        /// (10,20) and cursor (15,12) give (5,-8). Because StartPoint is settable, moving it
        /// rebases every later result.
        /// </summary>
        public Vector2 GetDisplacement(Point point)
        {
            return (point - StartPoint).ToVector2();
        }

        public object RecaptureCursor => Cursors.SizeAll;
    }
}
