/*
 * Commits a rotation of the selected elements about a centre by an angle. Subclasses set both
 * through the protected setters. Commit snapshots the selection together with the centre and
 * angle. Each entity is then replaced through the pattern manager, with MakeEntity building the
 * rotated copy, inside one undo step. Reset clears the angle, centre and mutating flag so the next
 * rotation starts from zero.
 */
using System;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

[Obfuscation(Exclude = true)]
public abstract class CommitableRotation : Mutable, ICommitable
{
    private double _angle;
    private Point2d _center = Point2d.Zero;
    private readonly HandleInstance _handleInstance;

    protected CommitableRotation(IToolHost host, HandleInstance handleInstance) : base(host)
    {
        _handleInstance = handleInstance;
    }

    public double Angle
    {
        get => _angle;
        protected set => _angle = value;
    }

    public Point2d Center
    {
        get => _center;
        protected set => _center = value;
    }

    /// <summary>
    /// Callback for PatternManager.Replace. state is the RotateSource built in Commit. The shift,
    /// rotate and shift back rotate about data.Center, so a point lying on the centre does not
    /// move.
    /// </summary>
    private static Entity MakeEntity(object state)
    {
        var data = (RotateSource)state;
        var transform = new Transform2d();
        transform.Translate(-data.Center);
        transform.Rotate(data.Angle);
        transform.Translate(data.Center);

        // Rectangles are rebuilt, not transformed in place. Their polygon form is rotated, the
        // first vertex becomes the new anchor, and the angle comes from the first edge. Width,
        // height, layers and direction are carried over.
        if (data.Visual.Entity is RectangleEntity rectangle)
        {
            var poly = (PolyEntity)rectangle.AsPoly.Clone();
            poly.Transform(transform);
            var geometry = poly.Geometry;
            return new RectangleEntity(
                rectangle.Layer,
                rectangle.SecondaryLayers,
                rectangle.Seam,
                rectangle.DynamicEntities,
                geometry[0],
                rectangle.Width,
                rectangle.Height,
                DoubleExtensions.ConstrainAngle((geometry[1] - geometry[0]).Angle),
                rectangle.Direction);
        }

        var clone = data.Visual.Entity.Clone();
        clone.Transform(transform);
        return clone;
    }

    public void Commit(ProfileData data)
    {
        Host.SetViewCursor("");
        Host.ReleaseMouseOnView();
        Host.ClearLockedProfiles();
        Host.CanvasManager.ResetTransform();

        // Angles below 0.001 in magnitude are treated as no rotation. The preview is dropped with
        // a path rebuild, and no undo step is recorded. Reset is not called on this path.
        if (Math.Abs(_angle) < 0.001)
        {
            Host.RebuildPaths();
            return;
        }

        // ToArray fixes the selection, centre and angle before any replacement runs.
        var sources = Host.Visuals.SelectedInteractable.Select(v => new RotateSource(v, _center, _angle)).ToArray();
        Host.UndoRedo.Record();
        foreach (var source in sources)
        {
            Host.PatternManager.Replace(
                source.Visual.Entity,
                source,
                MakeEntity,
                AddToHost);
        }

        Host.UndoRedo.Stop(Resources.RotatedElementsUndoHeader);
        // Handle clearing and the path rebuild are queued on the dispatcher to run after the
        // current input handling. A null handle instance is allowed here.
        Host.Dispatcher.BeginInvoke(() =>
        {
            _handleInstance?.ClearHandles();
            Host.RebuildPaths();
        });

        // Clears Angle and Center so a later zero-angle commit takes the early exit.
        Reset();
    }

    public void Reset()
    {
        Angle = 0.0;
        Center = Point2d.Zero;
        IsMutating = false;
    }
}
