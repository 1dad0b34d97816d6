/*
 * Lets the user pick a new coordinate origin on the view with a dashed crosshair that follows the
 * tracked pointer. Mouse moves call Preview, or PreviewSnap while a Ctrl key is held, which pulls
 * the cross onto the nearest snappable handle within tolerance. A click calls SetOrigin or
 * SetOriginSnap, which run an undoable operation that translates every visual so the picked point
 * becomes zero and then ask to close the tool. Ctrl down fills the shared _snappingHandles list
 * and Ctrl up empties it. Cleanup removes the overlays, the handles and the view-size
 * subscription.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Coordinates
{
    /// <summary>
    /// An editing tool whose input ids are turned into input profiles by GetProfiles and into
    /// handlers by GetAction.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class Origin : EditingTool
    {
        /// <summary>
        /// Each id listed in ActionIds must also be handled by GetProfiles and GetAction, or
        /// GetAction throws for it.
        /// </summary>
        public static readonly string EnableSnappingId = "EnableSnapping";
        public static readonly string DisableSnappingId = "DisableSnapping";

        public static readonly string PreviewId = "Preview";
        public static readonly string PreviewSnapId = "PreviewSnap";

        public static readonly string SetOriginId = "SetOrigin";
        public static readonly string SetOriginSnapId = "SetOriginSnap";

        /// <summary>
        /// The constructor adds both lines to the host overlay and Cleanup removes them.
        /// </summary>
        private readonly Line _verticalLine;
        private readonly Line _horizontalLine;

        /// <summary>
        /// The lines are moved only through these transforms, so SetPosition never has to touch the
        /// endpoints that SetCrossSize writes.
        /// </summary>
        private readonly TranslateTransform _verticalTransform = new TranslateTransform();
        private readonly TranslateTransform _horizontalTransform = new TranslateTransform();

        /// <summary>
        /// Filled on Ctrl down and cleared on Ctrl up; ResetSnappingHandles treats a non-empty list
        /// as meaning snapping is on.
        /// </summary>
        private readonly List<GeometryHandle> _snappingHandles =
            new List<GeometryHandle>();

        /// <summary>
        /// Each line is made this much longer than the view at both ends and shifted back by a
        /// negative margin of the same amount.
        /// </summary>
        private const double ViewSizeOffset = 20.0d;
        /// <summary>
        /// The raw pointer position, never the snapped one, so releasing Ctrl can put the cross
        /// back under the pointer.
        /// </summary>
        private Point _lastPreviewPoint;

        public override string Name => Resources.SetOriginTool;
        public override string Description => Resources.SetOriginToolDescription;

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return EnableSnappingId;
                yield return DisableSnappingId;

                yield return PreviewId;
                yield return PreviewSnapId;

                yield return SetOriginId;
                yield return SetOriginSnapId;
            }
        }

        public Origin(IToolHost host,
                      Inputs.Branch branch) :
        base(host, branch)
        {
            // The lines must exist before SetCrossSize, which writes their coordinates.
            _verticalLine = MakeLine(host, _verticalTransform);
            _horizontalLine = MakeLine(host, _horizontalTransform);

            SetCrossSize();

            host.ViewSizeChanged += Host_ViewSizeChanged;

            host.AddOverlay(_verticalLine);
            host.AddOverlay(_horizontalLine);

            host.FocusView();
            host.SetViewCursor(Cursors.Cross);
        }

        private static Line MakeLine(IToolHost host, Transform transform)
        {
            var line = new Line
            {
                RenderTransform = transform,

                Stretch = Stretch.Uniform,
                StrokeThickness = 1,
                StrokeDashCap = PenLineCap.Square,
                StrokeDashArray = new DoubleCollection(new[] { 3.0, 3.0 }),
                StrokeStartLineCap = PenLineCap.Square,
                StrokeEndLineCap = PenLineCap.Square,
                SnapsToDevicePixels = true,
                UseLayoutRounding = true,
                IsHitTestVisible = false
            };
            // The stroke brush comes from the host's OriginLineStrokeBrush property through a
            // binding by name, so renaming that property leaves the lines without a stroke.
            line.SetBinding(Shape.StrokeProperty, new System.Windows.Data.Binding("OriginLineStrokeBrush") { Source = host });
            return line;
        }

        private void SetCrossSize()
        {
            _verticalLine.X1 = 0.0d;
            _verticalLine.Y1 = 0.0d;
            _verticalLine.X2 = 0.0d;
            // For a view 600 high, Y2 is 640; the top margin of -20 makes the line run from -20 to
            // 620.
            _verticalLine.Y2 = Host.ViewSize.Height + ViewSizeOffset * 2;
            _verticalLine.Margin = new Thickness(0, -ViewSizeOffset, 0.0d, 0.0d);

            _horizontalLine.X1 = 0.0d;
            _horizontalLine.Y1 = 0.0d;
            _horizontalLine.X2 = Host.ViewSize.Width + ViewSizeOffset * 2;
            _horizontalLine.Y2 = 0.0d;
            _horizontalLine.Margin = new Thickness(-ViewSizeOffset, 0.0d, 0.0d, 0.0d);
        }

        private void Host_ViewSizeChanged(object sender, EventArgs e)
        {
            SetCrossSize();
        }

        private void SetPosition(Point point)
        {
            // The dash offset of each line follows the other coordinate, so the dash pattern moves
            // with the crossing point instead of staying fixed to the view.
            _verticalTransform.X = point.X - 0.5;
            _verticalLine.StrokeDashOffset = -point.Y + 3.0;

            _horizontalTransform.Y = point.Y - 0.5;
            _horizontalLine.StrokeDashOffset = -point.X + 3.0;
        }

        private void Preview(Inputs.ProfileData data)
        {
            // Without snapping, the cross sits exactly on the pointer.
            _lastPreviewPoint = Host.TrackedPosition;
            SetPosition(_lastPreviewPoint);
        }

        private void PreviewSnap(Inputs.ProfileData data)
        {
            _lastPreviewPoint = Host.TrackedPosition;

            // Handles beyond the visibility tolerance are hidden, and those within it are shown
            // and redrawn. Only handles inside the snapping tolerance and nearer than the best so
            // far become the target, and the strict comparison keeps the first of equally near
            // handles. For example, with a snapping tolerance of 8, handles 4 and 7 away both
            // qualify and the one 4 away wins.
            double minimumDistance = double.PositiveInfinity;
            Point? snappedPoint = null;

            foreach (var handle in _snappingHandles)
            {
                var snappingHandlePoint = Host.CanvasManager.GetViewPosition(handle.Point);
                var vector = _lastPreviewPoint - snappingHandlePoint;
                if (vector.Length > Host.SnappingTolerances.Visibility)
                {
                    handle.Hide();
                    continue;
                }

                handle.Show();
                Host.CanvasManager.UpdateHandleDisplay(handle);

                if (vector.Length > Host.SnappingTolerances.Snapping)
                {
                    continue;
                }

                if (vector.Length >= minimumDistance)
                {
                    continue;
                }

                minimumDistance = vector.Length;
                snappedPoint = snappingHandlePoint;
            }

            var point = snappedPoint.HasValue ? snappedPoint.Value : _lastPreviewPoint;
            SetPosition(point);

            // The snap cursor tells the user that the cross has locked onto a handle.
            var cursor = snappedPoint.HasValue ? Host.GetCursor("Resources/Cursors/SnapSearch.cur") : Cursors.Cross;
            Host.SetViewCursor(cursor);
        }

        /// <summary>
        /// Runs on Ctrl down and from ResetSnappingHandles with null data. It shows the handles of
        /// each interactable entity, hides every handle again and keeps only those that can snap.
        /// PreviewSnap then reveals the ones near the pointer. PreviewSnap ignores its argument, so
        /// calling it here snaps the cross at once without waiting for a mouse move.
        /// </summary>
        private void SetupSnappingHandles(Inputs.ProfileData data)
        {
            // Cleared first so that a repeated call does not add a handle twice.
            _snappingHandles.Clear();

            foreach (var entity in Host.Visuals.Interactable)
            {
                entity.ShowHandles();

                foreach (var handle in entity.Handles)
                {
                    handle.Hide();

                    if (!handle.CanSnap)
                    {
                        continue;
                    }

                    _snappingHandles.Add(handle);

                    Host.CanvasManager.UpdateHandleDisplay(handle);
                }
            }

            PreviewSnap(null);
        }

        /// <summary>
        /// Used on Ctrl up and by Cleanup. It empties the list, then hides snapping handles and
        /// shows every other handle of each interactable entity, walking a copy of each entity's
        /// handles.
        /// </summary>
        private void ClearSnappingHandles()
        {
            _snappingHandles.Clear();

            foreach (var entity in Host.Visuals.Interactable)
            {
                entity.HideHandles(true);

                foreach (var handle in entity.Handles.ToArray())
                {
                    if (SnappingHandle.Is(handle))
                    {
                        handle.Hide();
                    }
                    else
                    {
                        handle.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Puts the cross back at the raw pointer position and restores the plain cross cursor,
        /// undoing any snap shown by PreviewSnap.
        /// </summary>
        private void ClearSnappingHandles(Inputs.ProfileData data)
        {
            ClearSnappingHandles();
            SetPosition(_lastPreviewPoint);
            Host.SetViewCursor(Cursors.Cross);
        }

        /// <summary>
        /// Queued after an origin change. When snapping is on, it rebuilds the list because the
        /// visuals whose handles it held have been replaced.
        /// </summary>
        private void ResetSnappingHandles()
        {
            if (_snappingHandles.Count > 0)
            {
                SetupSnappingHandles(null);
            }
        }

        /// <summary>
        /// A pure translation; SetOrigin passes the negated canvas position, so a click at canvas
        /// (10, 5) translates by (-10, -5) and that point lands on zero.
        /// </summary>
        private static Transform2d GetTransform(Point2d position)
        {
            var transform = new Transform2d();
            transform.Translate(position);
            return transform;
        }

        /// <summary>
        /// Clone factory given to PatternManager.Replace, with the TransformSource passed through
        /// as state.
        /// </summary>
        private static Entity GetTransformedClone(object state)
        {
            var source = (TransformSource)state;
            return source.GetTransformedEntity();
        }

        /// <summary>
        /// Shared by Replace and the direct path for non-interactable visuals; the replacement
        /// keeps the old visual's selection state.
        /// </summary>
        protected override void AddToHost(object state, Entity entity)
        {
            var source = (TransformSource)state;

            Host.ReplaceVisual(source.Visual, entity, source.Visual.IsSelected);
        }

        /// <summary>
        /// The operation body records the old origin, takes a TransformSource for every visual,
        /// sets the new origin and replaces each visual with its translated entity. It returns an
        /// operation built from the old origin and the inverse translation, and running that one
        /// returns yet another inverse, so undo and redo can alternate indefinitely.
        /// </summary>
        private OriginOperation GetOriginOperation(Point point, Transform2d transform)
        {
            return new OriginOperation(Resources.ChangedOriginUndoHeader, () =>
            {
                var oldPoint = Host.GetOrigin();

                // ToArray fixes the set of visuals before the origin moves and the visuals are
                // replaced; a lazy query would read the collection while the loop below changes
                // it.
                var sources = Host.Visuals.Select(v => new TransformSource(v, transform)).ToArray();
                Host.SetOrigin(point);

                foreach (var source in sources)
                {
                    if (source.Visual.IsInteractable)
                    {
                        Host.PatternManager.Replace(source.Visual.Entity, source, GetTransformedClone, AddToHost);
                    }
                    else
                    {
                        AddToHost(source, GetTransformedClone(source));
                    }
                }

                // Waits on the pattern manager before queuing follow-up work, so that work runs
                // after the replacements started above.
                Host.PatternManager.Wait();

                // Background priority puts the handle refresh behind higher-priority dispatcher
                // work; the path rebuild is queued at the default priority.
                Host.Dispatcher.BeginInvoke(new Action(ResetSnappingHandles), DispatcherPriority.Background);
                Host.Dispatcher.BeginInvoke(new Action(Host.RebuildPaths));

                // A copy of the transform is inverted, leaving the one captured by this closure
                // unchanged for later runs.
                var inverseTransform = new Transform2d(transform);
                inverseTransform.Inverse();

                return GetOriginOperation(oldPoint, inverseTransform);
            });
        }

        /// <summary>
        /// A plain click uses the raw pointer position and, unlike SetOriginSnap, does not check
        /// whether the point is already the origin.
        /// </summary>
        private void SetOrigin(Inputs.ProfileData data)
        {
            var point = Host.TrackedPosition;
            var transform = GetTransform(-Host.CanvasManager.GetPosition(point));

            Host.UndoRedo.InvokeAndAdd(GetOriginOperation(point, transform));

            OnCloseRequested(new CloseToolEventArgs(false));
        }

        /// <summary>
        /// Used by SetOriginSnap once the target point is known; it closes the tool just as the
        /// click handler does.
        /// </summary>
        private void SetOrigin(Point point)
        {
            var transform = GetTransform(-Host.CanvasManager.GetPosition(point));

            Host.UndoRedo.InvokeAndAdd(GetOriginOperation(point, transform));

            OnCloseRequested(new CloseToolEventArgs(false));
        }

        /// <summary>
        /// Repeats the nearest-handle search of PreviewSnap without showing or hiding handles, then
        /// falls back to the raw pointer position if no handle is close enough.
        /// </summary>
        private void SetOriginSnap(Inputs.ProfileData data)
        {
            var point = Host.TrackedPosition;

            double minimumDistance = double.PositiveInfinity;
            Point? snappedPoint = null;

            foreach (var handle in _snappingHandles)
            {
                var snappingHandlePoint = Host.CanvasManager.GetViewPosition(handle.Point);
                var vector = point - snappingHandlePoint;
                if (vector.Length > Host.SnappingTolerances.Visibility)
                {
                    continue;
                }

                if (vector.Length > Host.SnappingTolerances.Snapping)
                {
                    continue;
                }

                if (vector.Length >= minimumDistance)
                {
                    continue;
                }

                minimumDistance = vector.Length;
                snappedPoint = snappingHandlePoint;
            }

            var setPoint = snappedPoint.HasValue ? snappedPoint.Value : point;

            // If snappedPoint is over current origin (i.e. current transform leaves handle at Zero), do nothing.
            // It is easier than to add a special case for newTransform == inverseCurrentTransform and make it work.
            if ((setPoint - Host.GetOrigin()).Length < 0.001)
            {
                // Returning here leaves the tool open, with no operation recorded.
                return;
            }

            SetOrigin(setPoint);
        }

        /// <summary>
        /// The base cleanup runs first. Unsubscribing stops the host from calling SetCrossSize on a
        /// closed tool, and the empty cursor string resets the view cursor.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            ClearSnappingHandles();

            Host.RemoveOverlay(_verticalLine);
            Host.RemoveOverlay(_horizontalLine);

            Host.ViewSizeChanged -= Host_ViewSizeChanged;
            Host.SetViewCursor("");
        }

        /// <summary>
        /// Ctrl down and Ctrl up on either Ctrl key switch snapping on and off. The snap variants
        /// of move and click require one of the Ctrl keys through ModifierKeyState.One, and an
        /// unknown id yields no profiles.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == EnableSnappingId)
            {
                yield return new KeyProfile(EnableSnappingId, Key.LeftCtrl, KeyState.Down, false);
                yield return new KeyProfile(EnableSnappingId, Key.RightCtrl, KeyState.Down, false);
            }

            if (id == DisableSnappingId)
            {
                yield return new KeyProfile(DisableSnappingId, Key.LeftCtrl, KeyState.Up, false);
                yield return new KeyProfile(DisableSnappingId, Key.RightCtrl, KeyState.Up, false);
            }


            if (id == PreviewId)
            {
                yield return new MouseProfile(PreviewId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            }

            if (id == PreviewSnapId)
            {
                yield return new ModifierMouseProfile(PreviewSnapId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }


            if (id == SetOriginId)
            {
                yield return new MouseProfile(SetOriginId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }

            if (id == SetOriginSnapId)
            {
                yield return new ModifierMouseProfile(SetOriginSnapId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Maps each id to its handler; an id that is not listed throws an
        /// InvalidOperationException naming it.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == EnableSnappingId)
            {
                return SetupSnappingHandles;
            }

            if (id == DisableSnappingId)
            {
                return ClearSnappingHandles;
            }


            if (id == PreviewId)
            {
                return Preview;
            }

            if (id == PreviewSnapId)
            {
                return PreviewSnap;
            }


            if (id == SetOriginId)
            {
                return SetOrigin;
            }

            if (id == SetOriginSnapId)
            {
                return SetOriginSnap;
            }

            throw new InvalidOperationException("No action for input id: " + id);
        }
    }
}
