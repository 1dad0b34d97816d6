using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties.Adjusters;
using Plugin.Templates.UI.Tools.Properties.Adjusters.AdjustmentPoint;
using System;
using System.Collections.Generic;
using System.Linq;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Quaneren.Core.Geometry;

namespace Plugin.Templates.UI.Tools.Creation.Adjusters.AdjustmentPoint
{
    /// <summary>
    /// Creation tool for a match-length point adjuster on an arc, a three-point poly, or a
    /// seven-control-point bezier group entity.
    /// </summary>
    internal sealed class Tool : AdjusterCreationTool
    {
        private readonly AdjustmentPointProperties _properties;
        private object _view;

        public Tool(IEditor editor)
            : base(editor)
        {
            _properties = new AdjustmentPointProperties(editor, null, ControlType);
            SetStatusText(Resources.AddAdjustmentPointInstructions);
        }

        public override AdjusterProperties Properties => _properties;

        public override string Name => Resources.MatchLength;
        public override bool CanBeCreatedWithoutSelection => false;

        public override Type ElementType => typeof(PointAdjuster);

        protected override ControlPositionerType ControlType => ControlPositionerType.Point;

        public override object View
        {
            get { return _view ?? (_view = new ToolPanelView { DataContext = this }); }
        }

        public override Control GetControl()
        {
            // NativeValue is carried into the adjuster, unlike the tool and measured length
            // adjusters, which have no value.
            return new PointAdjuster(EntityId, Properties.VariableName, Properties.NativeValue);
        }

        protected override double GetControlValue()
        {
            // This requires ActiveEntity to be non-null, because it dereferences
            // ActiveEntity.Entity directly.
            // A point adjuster measures the length of its entity, as the engine does (its
            // ControlValueProvider is internal to Templates.Engine).
            return ((ContinuousEntity)ActiveEntity.Entity).GetArcLength();
        }

        protected override bool IsEntityValid(Entity entity, List<Adjuster> existingAdjusters)
        {
            //entity must be part of the currently selected pattern.
            if (!SelectedPattern.Pattern.Entities.Any(e => e.PersistentId == entity.PersistentId))
            {
                return false;
            }

            //entity cannot be part of an existing group
            if (SelectedPattern.Pattern.Groups.GroupContainsEntity(entity.PersistentId))
            {
                return false;
            }

            //entity cannot be 'positioned under' an existing adjuster.
            if (existingAdjusters.Exists(a => a.ControlType != ControlPositionerType.Tool &&
                a.ControlType != ControlPositionerType.Measure &&
                a.ElementId == entity.PersistentId))
            {
                return false;
            }

            // The count checks use LINQ Count(), which enumerates the points each time validation
            // runs.
            switch (entity)
            {
                //entity can be an arc
                case ArcEntity _:
                    //entity can be a poly that has 3 points
                case PolyEntity poly when poly.Points.Count() == 3:
                //entity can be a bezier group entity that has 7 control points
                case BezierGroupEntity group when group.ControlPoints.Count() == 7:
                    return true;
                default:
                    return false;
            }
        }
    }
}
