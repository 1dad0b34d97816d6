/*
 * Decides which template points may start a directional constraint. Only the start-point test is
 * overridden here; end-point checks stay with PointValidator.
 */
using System;
using System.Linq;
using Quaneren.Core.Entities;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Templates.Engine.Controls;
using Plugin.Templates.UI.Tools.Properties.Editing;

namespace Plugin.Templates.UI.Tools.Properties.Constraints.Directional
{
    internal sealed class ConstraintPointValidator : PointValidator
    {
        #region Constructor/Factory Methods
        public ConstraintPointValidator(IEditor editor, ControlPositionerType controlType)
            : base(editor, controlType)
        { }
        #endregion

        public override bool IsStartPointValid(TemplatePoint point)
        {
            if (point.EntityMaps.GetEntityFromInsertionPoint() == Guid.Empty)
                return !PointIsSpecifiedPathEnd(point);
            // A point whose mapped entities are all arcs cannot start the constraint. Every mapped
            // entity id must exist in SelectedPattern.Entities, or First throws.
            if (point.EntityMaps.All(
                m => SelectedPattern.Entities.First(e => e.PersistentId == m.EntityId) is ArcEntity))
                return false;
            return true;
        }
    }
}
