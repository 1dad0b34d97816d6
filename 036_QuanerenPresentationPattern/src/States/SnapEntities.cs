/*
 * Mouse-captured state for snapping dragged entities: it keeps the start point, the previous
 * state, the interactive point, the entities and their bitmap, and measures the cursor's
 * displacement from the start point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using Point = System.Windows.Point;
using Vector2 = SharpDX.Vector2;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class SnapEntities : CancelableState, IContinuousRenderState, IMouseCapturedState
    {
        public SnapEntities(Point startPoint, State previousState, IInteractivePoint interactivePoint,
            IEnumerable<Entity> entities, BitmapDescription bitmapDescription, System.Action cancelAction)
            : base(cancelAction)
        {
            // A List is wrapped instead of copied, so Entities reflects later edits to it; other
            // sequences are copied once.
            var elements = entities as List<Entity> ?? entities.ToList();
            StartPoint = startPoint;
            PreviousState = previousState;
            InteractivePoint = interactivePoint;
            Entities = elements.AsReadOnly();
            // Only the bitmap is null-checked; previousState and interactivePoint may be null.
            BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
        }

        public Point StartPoint { get; }
        public State PreviousState { get; }
        public IInteractivePoint InteractivePoint { get; }
        public ReadOnlyCollection<Entity> Entities { get; }
        public BitmapDescription BitmapDescription { get; }

        public Vector2 GetDisplacement(Point point)
        {
            return (point - StartPoint).ToVector2();
        }

        /// <summary>
        /// Returns a string name here rather than a Cursor object.
        /// </summary>
        public object RecaptureCursor => "SnapSearch";
    }
}
