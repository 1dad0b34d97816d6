/*
 * Set-up state for rotation about a centroid, holding the click point, a copied entity list and
 * the rotation visual; unlike its center counterpart, it carries no bounds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Pattern.States
{
    public class SetupRotatingEntitiesAboutCentroid : CancelableState, IMouseCapturedState, IRotationVisualProvider
    {
        public SetupRotatingEntitiesAboutCentroid(Point clickPoint, IEnumerable<Entity> entities, RotationVisual rotationVisual, System.Action cancelAction)
            : base(cancelAction)
        {
            ClickPoint = clickPoint;
            // A copy of the entities; a null sequence throws ArgumentNullException.
            Entities = entities.ToList().AsReadOnly();
            RotationVisual = rotationVisual;
        }

        public Point ClickPoint { get; }

        public ReadOnlyCollection<Entity> Entities { get; }

        /// <summary>
        /// Always zero here, so a reader of the rotation visual sees no rotation.
        /// </summary>
        public float Angle => 0f;

        public RotationVisual RotationVisual { get; }

        public object RecaptureCursor => CursorsPlus.Rotate.Cursor;
    }
}
