/*
 * Decides whether a template point may start or end a two-point control of the given positioner
 * type. Each call reads the editor's currently selected pattern, so results follow selection
 * changes. Checks run in order and the first decisive one returns. Subclasses may override either
 * method.
 */
using System;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Paths;

namespace Plugin.Templates.UI.Tools.Properties.Editing;

internal abstract class PointValidator
{
    private readonly IEditor _editor;

    protected PointValidator(IEditor editor, ControlPositionerType controlType)
    {
        _editor = editor;
        ControlType = controlType;
    }

    protected TemplatePattern SelectedPattern => _editor.SelectedPattern;

    protected ControlPositionerType ControlType { get; }

    public virtual bool IsEndPointValid(TemplatePoint point, TemplatePoint start, bool enforceType = true)
    {
        // A point with an angle control attached is never valid as either end.
        if (SelectedPattern.Controls.TwoPointControls.PointHasAngleControlAttached(point.Id))
            return false;

        // With enforceType, a point already positioned by this control type is rejected.
        if (enforceType && point.Positioners.AnyPositionersOfType(ControlType)) return false;

        // Rejects the reverse of an existing control of this type, one already running from this
        // point to start.
        if (SelectedPattern.Controls.TwoPointControls.Any(c => c.ControlType == ControlType &&
                                                               c.StartPointId == point.Id && c.EndPointId == start.Id))
        {
            return false;
        }

        // Rejects points whose every entity map is an arc endpoint; All is true on an empty
        // sequence, so a point with no maps is rejected too.
        if (point.EntityMaps.All(m => m.Relationship == EntityPointRelationship.EndPoint &&
                                      SelectedPattern.Entities.First(e => e.PersistentId == m.EntityId) is ArcEntity))
        {
            return false;
        }

        // The last point of a directed path is rejected once it already starts a two-point
        // control.
        if (SelectedPattern.Paths.Any(p => p.FoundDirection && p.LastPointId == point.Id) &&
            SelectedPattern.Controls.TwoPointControls.Any(c => c.StartPointId == point.Id))
        {
            return false;
        }

        if (point.HasPathFreedomRemaining)
            return true;

        // Without remaining path freedom, only the end of an undetermined path extender stays
        // valid.
        return SelectedPattern.Controls.TwoPointControls.GetExtenders()
                   .FirstOrDefault(e => e.IsUndeterminedPathExtender &&
                                        e.EndPointId == point.Id) != null;
    }

    public virtual bool IsStartPointValid(TemplatePoint point)
    {
        if (SelectedPattern.Controls.TwoPointControls.PointHasAngleControlAttached(point.Id))
            return false;

        // A point with no insertion-point entity is valid unless it ends a specified path.
        if (point.EntityMaps.GetEntityFromInsertionPoint() == Guid.Empty)
            return !PointIsSpecifiedPathEnd(point);

        // Any map onto a non-arc entity makes the point valid.
        if (point.EntityMaps.Any(m =>
                SelectedPattern.Entities.First(e => e.PersistentId == m.EntityId) is not ArcEntity))
        {
            return true;
        }

        // An arc-only point is rejected when another point within 0.001 lies on a non-arc entity.
        if (SelectedPattern.TemplatePoints.Any(p => p.Key != point.Id &&
                                                    p.Value.DistanceTo(point) < 0.001 &&
                                                    p.Value.EntityMaps.Any(m => SelectedPattern.Entities
                                                        .First(e => e.PersistentId == m.EntityId) is not ArcEntity)))
        {
            return false;
        }

        return true;
    }

    protected bool PointIsSpecifiedPathEnd(TemplatePoint point)
    {
        // Requires exactly two positioners and being the last point of a directed path.
        return point.Positioners.Count == 2 &&
               SelectedPattern.Paths.Any(p => p.FoundDirection && p.LastPointId == point.Id);
    }
}
