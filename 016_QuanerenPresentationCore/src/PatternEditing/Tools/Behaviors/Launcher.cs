/*
 * Opens the properties panel for an element and points it at a handle. ShowElementProperties finds
 * a panel factory by the entity's exact runtime type and sets the result as the host's panel
 * content. FocusGeometry and SelectNotch then act on that panel if it is a BaseProperties.
 * Execute, on the mouse profile below, activates the properties panel. It then opens a contextual
 * chooser when several handles overlap, and otherwise selects the notch or focuses the geometry of
 * the single handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Arc;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Barcode;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Bezier;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.BezierGroup;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Circle;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Ellipse;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Line;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Point;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Polyline;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Rectangle;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Spline;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Text;
using Quaneren.Presentation.Core.PatternEditing.Tools.Coordinates;
using Quaneren.Presentation.Core.VisualModel;
using EntityVisual = Quaneren.Presentation.Core.VisualModel.EntityVisual;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

public class Launcher : Executable
{
    /// <summary>
    /// previousContent is the host's current panel content. Only the polyline, spline and Bezier
    /// group factories receive it.
    /// </summary>
    public delegate object GetViewDelegate(IToolHost host, EntityVisual visual, object? previousContent);

    /// <summary>
    /// Keys are matched against GetType(), so an entity whose type is not listed, including a
    /// subclass of a listed type, gets no panel.
    /// </summary>
    private static readonly Dictionary<Type, GetViewDelegate> TypeMap = new()
    {
        { typeof(PointEntity), GetPointView },
        { typeof(LineEntity), GetLineView },
        { typeof(PolyEntity), GetPolylineView },
        { typeof(ArcEntity), GetArcView },
        { typeof(CircleEntity), GetCircleView },
        { typeof(EllipseEntity), GetEllipseView },
        { typeof(SplineEntity), GetSplineView },
        { typeof(BezierEntity), GetBezierView },
        { typeof(BezierGroupEntity), GetBezierGroupView },
        { typeof(TextEntity), GetTextView },
        { typeof(BarcodeEntity), GetBarcodeView },
        { typeof(RectangleEntity), GetRectangleView }
    };

    private readonly HandleInstance _handleInstance;

    public Launcher(IToolHost host, HandleInstance handleInstance) : base(host)
    {
        _handleInstance = handleInstance ?? throw new ArgumentNullException(nameof(handleInstance));
    }

    private static object GetPointView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new PointProperties(host, visual);
    }

    private static object GetLineView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new LineProperties(host, visual);
    }

    private static object GetPolylineView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new PolylineProperties(host, visual, previousContent);
    }

    private static object GetArcView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new ArcProperties(host, visual);
    }

    private static object GetCircleView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new CircleProperties(host, visual);
    }

    private static object GetEllipseView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new EllipseProperties(host, visual);
    }

    private static object GetSplineView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new SplineProperties(host, visual, previousContent);
    }

    private static object GetBezierView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new BezierProperties(host, visual);
    }

    private static object GetBezierGroupView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new BezierGroupProperties(host, visual, previousContent);
    }

    private static object GetTextView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new TextProperties(host, visual);
    }

    private static object GetRectangleView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new RectangleProperties(host, visual);
    }

    private static object GetBarcodeView(IToolHost host, EntityVisual visual, object? previousContent)
    {
        return new BarcodeProperties(host, visual);
    }

    public static void ShowElementProperties(IToolHost host, EntityVisual visual)
    {
        var type = visual.Entity.GetType();
        // An unmapped type leaves the current panel content unchanged.
        if (!TypeMap.ContainsKey(type))
        {
            return;
        }

        // The factory gets the current content before it is replaced on the next line.
        var content = TypeMap[type](host, visual, host.PanelContent);
        host.PanelContent = content;
    }

    public static void FocusGeometry(IToolHost host, GeometryHandle handle)
    {
        // Notch handles are left to SelectNotch, so a given handle is handled by at most one of
        // the two methods.
        if (handle == null || handle is NotchHandle)
        {
            return;
        }

        if (host.PanelContent is not BaseProperties baseProperties)
        {
            return;
        }

        // handle.Property is assumed non-null for geometry handles.
        baseProperties.Geometry.Focus(handle.Property!);
        baseProperties.Geometry.SelectPoint(handle);
    }

    /// <summary>
    /// Toggles, so a second call on the same notch deselects it.
    /// </summary>
    public static void SelectNotch(IToolHost host, GeometryHandle handle)
    {
        if (handle is not NotchHandle notchHandle)
        {
            return;
        }

        if (host.PanelContent is not BaseProperties panel)
        {
            return;
        }

        // The panel's notch entry is matched with ObjectExtensions.References against the handle's
        // notch. With no match, nothing changes.
        var notch = panel.Notches.Notches.FirstOrDefault(i => ObjectExtensions.References(i.Notch, notchHandle.Notch));
        if (notch == null)
        {
            return;
        }

        notch.IsSelected = !notch.IsSelected;
    }

    public override void Execute(ProfileData data)
    {
        // The properties panel is activated even when no handle is under the pointer.
        Host.ActivatePanelContent(PanelContentType.Properties);
        if (_handleInstance.Handle == null)
        {
            return;
        }

        // Overlapping handles show a chooser through ContextualLauncher.ShowSticky instead of
        // picking one.
        if (_handleInstance.Handles.Count > 1)
        {
            ContextualLauncher.ShowSticky(Host, _handleInstance.Handle.Visual, _handleInstance.Handles);
            return;
        }

        // Both calls run, and each does nothing for the wrong handle kind.
        SelectNotch(Host, _handleInstance.Handle);
        FocusGeometry(Host, _handleInstance.Handle);
    }

    public override IEnumerable<Profile> GetProfiles(string id)
    {
        if (id == ExecuteId)
        {
            yield return new MouseProfile(
                ExecuteId,
                MouseEvent.MouseDown,
                MouseButtonState.Pressed,
                MouseButtonState.Released,
                2);
        }
    }
}
