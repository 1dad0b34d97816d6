/*
 * Creates a radius adjuster on an arc, circle or ellipse. IsEntityValid decides which entities the
 * inherited selector offers, the base mouse-down stores the pick in EntityId, GetControlValue
 * supplies the default value, and GetControl builds the RadiusAdjuster. An ellipse can hold two
 * radius adjusters, and GetPlacement chooses the axis slot that the existing one leaves free,
 * which also decides which axis GetControlValue measures.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Adjusters;
using Plugin.Templates.UI.Tools.Properties.Adjusters.Radius;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Plugin.Templates.UI.Tools.Creation.Adjusters.Radius
{
    internal sealed class Tool : AdjusterCreationTool
    {
        private readonly RadiusAdjusterProperties _properties;


        public Tool(IEditor editor) : base(editor)
        {
            _properties = new RadiusAdjusterProperties(editor, null, ControlType);
            SetStatusText(Resources.SelectRadiusStatus);
        }

        public override AdjusterProperties Properties { get { return _properties; } }
        /// <summary>
        /// With false here, the base EntityId setter does not refresh AcceptCommand.
        /// </summary>
        public override bool CanBeCreatedWithoutSelection { get { return false; } }
        public override Type ElementType { get { return typeof(RadiusAdjuster); } }
        protected override ControlPositionerType ControlType { get { return ControlPositionerType.Radius; } }

        public override global::Templates.Engine.Controls.Control GetControl()
        {
            return new RadiusAdjuster(EntityId, GetPlacement(), Properties.VariableName, Properties.NativeValue);
        }

        protected override double GetControlValue()
        {
            // The radius, or for an ellipse the axis the placement names, as the engine measures it
            // (its ControlValueProvider is internal to Templates.Engine).
            switch (ActiveEntity.Entity)
            {
                case ArcEntity arc:
                    return arc.Radius;
                case CircleEntity circle:
                    return circle.Radius;
                case EllipseEntity ellipse:
                    // Primary measures axis A and Secondary axis B; GetPlacement reads EntityId,
                    // which the base mouse-down sets before calling this method.
                    return GetPlacement() == AdjusterPlacement.Primary ? ellipse.A : ellipse.B;
                default:
                    // Unreachable through the selector, since IsEntityValid admits only these
                    // three entity types.
                    throw new ArgumentException("Radius adjusters measure only arcs, circles and ellipses.");
            }
        }

        public override string Name { get { return Resources.SetRadius; } }

        protected override bool IsEntityValid(Entity entity, List<Adjuster> existingAdjusters)
        {
            // Entities that do not belong to the selected pattern are rejected.
            if (!SelectedPattern.Pattern.Entities.Any(e => e.PersistentId == entity.PersistentId)) return false;

            bool isEllipse = entity is EllipseEntity;
            if (!(entity is ArcEntity) &&
                !(entity is CircleEntity) &&
                !isEllipse) return false;

            // An entity inside a group cannot take a radius adjuster.
            if (SelectedPattern.Pattern.Groups.GroupContainsEntity(entity.PersistentId)) return false;

            // Tool and Measure adjusters are skipped. On an ellipse, radius adjusters are counted:
            // one is allowed, a second makes count 2 and rejects. Any other adjuster, or any
            // radius adjuster on an arc or circle, rejects at once.
            var count = 0;
            foreach (var control in existingAdjusters.Where(a => a.ElementId == entity.PersistentId))
            {
                if (control.ControlType == ControlPositionerType.Tool ||
                    control.ControlType == ControlPositionerType.Measure) continue;

                if (isEllipse && control.ControlType == ControlPositionerType.Radius)
                {
                    count++;

                    if (count > 1) return false;
                    continue;
                }

                return false;
            }

            // Seam entities are rejected last.
            return !entity.IsSeamEntity(SelectedPattern.Pattern);
        }

        private AdjusterPlacement GetPlacement()
        {
            // First throws if EntityId names no pattern entity; the selector only offers pattern
            // entities.
            var entity = SelectedPattern.Pattern.Entities.First(e => e.PersistentId == EntityId);
            if (!(entity is EllipseEntity)) return AdjusterPlacement.Primary;

            // Example: an ellipse with one radius adjuster at Primary gets Secondary; one at any
            // other placement gets Primary; none, or more than one, gets Primary.
            var adjusters = SelectedPattern.Pattern.Controls.Adjusters.Where(a => a.ElementId == EntityId && a.ControlType == ControlPositionerType.Radius).ToList();
            if (adjusters.Count == 1)
            {
                if (adjusters[0].Placement != AdjusterPlacement.Primary) return AdjusterPlacement.Primary;

                return AdjusterPlacement.Secondary;
            }

            return AdjusterPlacement.Primary;
        }
    }
}
