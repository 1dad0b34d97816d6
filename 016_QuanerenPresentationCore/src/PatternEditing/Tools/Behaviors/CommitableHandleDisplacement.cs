/*
 * Finishes a drag of a single geometry handle. Input state is cleared first, and the release point
 * is passed to the SnappingManager according to its current snapping scheme. Subclasses such as
 * VectorHandleMove can store a constrained view point in the handle's Metadata, and Commit uses
 * that point instead of the host's raw release point. Handles are cleared afterwards, and the tool
 * status is set to "Ready" when a tool was supplied.
 */
using System;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

[Obfuscation(Exclude = true)]
public abstract class CommitableHandleDisplacement : Mutable, ICommitable
{
    protected readonly HandleInstance HandleInstance;
    protected readonly SnappingManager SnappingManager;
    protected readonly EditingTool Tool;

    /// <summary>
    /// tool may be null, for example from VectorHandleMove. The status update is then skipped.
    /// </summary>
    protected CommitableHandleDisplacement(
        IToolHost host,
        EditingTool tool,
        SnappingManager snappingManager,
        HandleInstance handleInstance) : base(host)
    {
        if (snappingManager == null || handleInstance == null)
        {
            throw new NullReferenceException("A required dependency was null.");
        }

        Tool = tool;
        SnappingManager = snappingManager;
        HandleInstance = handleInstance;
    }

    public virtual void Commit(ProfileData data)
    {
        Host.SetViewCursor("");
        Host.ReleaseMouseOnView();
        Host.ClearLockedProfiles();

        // Input state is already cleared at this point, so a release with no active handle still
        // ends the drag cleanly.
        if (HandleInstance.Handle == null)
        {
            return;
        }

        // Metadata holding a Point takes priority. Any other Metadata, or null, falls back to
        // Host.ReleasedPoint.
        var releasePosition = HandleInstance.Handle.Metadata as Point? ?? Host.ReleasedPoint;
        // Any scheme not listed commits nothing, but handles are still cleared.
        switch (SnappingManager.Scheme)
        {
            case SnappingScheme.None:
                SnappingManager.Commit(releasePosition);
                break;
            case SnappingScheme.Handle:
                SnappingManager.CommitHandleSnapping(releasePosition);
                break;
            case SnappingScheme.Entity:
                SnappingManager.CommitEntitySnapping();
                break;
        }

        Host.Dispatcher.BeginInvoke(Host.MakePerimeterCounterClockwise);
        HandleInstance.ClearHandles();
        if (Tool == null)
        {
            return;
        }

        Tool.Status = "Ready";
    }

    public virtual void Reset()
    {
        IsMutating = false;
    }
}
