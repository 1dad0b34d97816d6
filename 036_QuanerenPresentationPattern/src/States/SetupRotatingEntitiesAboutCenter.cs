/*
 * Mouse-captured set-up state for rotating about a center: it holds the click point, a copy of the
 * entities, their bounds and the rotation visual, with Angle fixed at zero. Unlike the rotating
 * states, it is not marked for continuous rendering.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Pattern.States
{
    public class SetupRotatingEntitiesAboutCenter : CancelableState, IMouseCapturedState, IRotationVisualProvider
    {
        public SetupRotatingEntitiesAboutCenter(Point clickPoint, IEnumerable<Entity> entities, RectangularBounds bounds,
            RotationVisual rotationVisual, System.Action cancelAction)
            : base(cancelAction)
        {
            ClickPoint = clickPoint;
            // Copied so the caller's sequence can change afterwards; a null sequence throws
            // ArgumentNullException from ToList.
            Entities = entities.ToList().AsReadOnly();
            Bounds = bounds;
            RotationVisual = rotationVisual;
        }

        public Point ClickPoint { get; }

        public ReadOnlyCollection<Entity> Entities { get; }

        public RectangularBounds Bounds { get; }

        /// <summary>
        /// Constant zero, so no rotation is shown while in this state.
        /// </summary>
        public float Angle => 0f;

        public RotationVisual RotationVisual { get; }

        public object RecaptureCursor => CursorsPlus.Rotate.Cursor;
    }
}
