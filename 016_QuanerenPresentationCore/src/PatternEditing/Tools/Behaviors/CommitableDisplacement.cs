/*
 * Commits a whole-selection move that was previewed as a canvas transform. The pending
 * displacement is read, and cursor, mouse capture, locked profiles and canvas transform are
 * cleared. Each selected entity is then replaced by a translated clone inside one undo step. The
 * shared VisualInstance and HandleInstance are cleared at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

[Obfuscation(Exclude = true)]
public abstract class CommitableDisplacement : Mutable, ICommitable
{
    private readonly HandleInstance _handleInstance;
    private readonly VisualInstance _visualInstance;

    /// <summary>
    /// Both collaborators are needed by Commit. A null for either is rejected with
    /// NullReferenceException instead of failing later.
    /// </summary>
    protected CommitableDisplacement(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance) :
        base(host)
    {
        if (visualInstance == null || handleInstance == null)
        {
            throw new NullReferenceException("A required dependency was null.");
        }

        _visualInstance = visualInstance;
        _handleInstance = handleInstance;
    }

    public virtual void Commit(ProfileData data)
    {
        // Read before ResetTransform, which may clear the displacement being read here.
        var displacement = Host.CanvasManager.Displacement;
        Host.SetViewCursor("");
        Host.ReleaseMouseOnView();
        Host.ClearLockedProfiles();
        Host.CanvasManager.ResetTransform();

        // A move whose Abs() is below 0.01 counts as a click. Paths are rebuilt to undo the
        // preview, and no undo step is recorded.
        if (displacement.Abs() < 0.01)
        {
            Host.RebuildPaths();
            return;
        }

        Host.UndoRedo.Record();
        // Snapshotted with ToList because the visuals are removed and re-added below.
        var selected = Host.Visuals.SelectedInteractable.ToList();
        var entities = new List<Entity>();
        foreach (var visual in selected)
        {
            // A new Transform2d per visual, each holding the same translation.
            var transform = new Transform2d();
            transform.Translate(displacement);

            var clone = visual.Entity.Clone();
            clone.Transform(transform);
            entities.Add(clone);
        }

        // Originals are removed before the clones are added, so the pattern never holds both.
        Host.EditingSource.EditablePattern.Entities.RemoveRange(selected.Select(v => v.Entity));
        Host.EditingSource.EditablePattern.Entities.AddRange(entities);

        Host.RemoveVisuals(selected);
        foreach (var entity in entities)
        {
            Host.AddVisual(entity, true, true);
        }

        Host.UndoRedo.Stop(Resources.MovedElementsUndoHeader);
        // Queued on the dispatcher so it runs after the current input handling.
        Host.Dispatcher.BeginInvoke(Host.MakePerimeterCounterClockwise);
        // Setting Visual to null also stops the VisualInstance timer through its setter.
        _visualInstance.Visual = null;
        _handleInstance.ClearHandles();
    }

    public virtual void Reset()
    {
        IsMutating = false;
    }
}
