/*
 * Snaps a dragged scaling handle, or the whole entity it belongs to, onto nearby handles,
 * intersection points or guides, and sends the resulting scaled and translated copies to the
 * preview manager. Enable builds and shows the candidate handles for a scheme. While the pointer
 * moves, GetNearestHandle and GetTargetPoint pick a target from that set. Disable restores handle
 * display and removes overlays. The candidate set exists only between a successful Enable and the
 * next Disable, so handle snapping depends on Enable being called first.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Quaneren.Presentation.Core.VisualModel;
    using Quaneren.Presentation.Core.VisualModel.Handles;

    public class SnappingManager
    {
        #region Fields

        private readonly IToolHost _host;

        private readonly HandleInstance _handleInstance;

        private readonly PreviewManager _previewManager;

        /// <summary>
        /// Candidate snap targets; null until Enable succeeds and null again after Disable.
        /// </summary>
        private ReadOnlyCollection<IVisualHandle> _snappingHandles;

        #endregion Fields

        #region Constructors

        public SnappingManager(IToolHost host, HandleInstance handleInstance, PreviewManager previewManager)
        {
            // All three dependencies are required, so a null one fails construction at once rather
            // than on first use.
            if (host == null || handleInstance == null || previewManager == null)
            {
                throw new System.NullReferenceException("A required dependency was null.");
            }

            _host = host;
            _handleInstance = handleInstance;
            _previewManager = previewManager;

            Scheme = SnappingScheme.None;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// None while snapping is off; Enable sets it on success and Disable resets it.
        /// </summary>
        public SnappingScheme Scheme { get; private set; }

        #endregion Properties

        #region Predicates

        private static bool CanSnap(IVisualHandle handle)
        {
            return handle.CanSnap;
        }

        private static System.Collections.Generic.IEnumerable<IVisualHandle> AllHandles(EntityVisual visual)
        {
            return visual.Handles;
        }

        /// <summary>
        /// Excludes the handle being dragged, so it is never a target for itself.
        /// </summary>
        private bool NotHandleInstance(IVisualHandle handle)
        {
            return handle != _handleInstance.Handle;
        }

        private static bool NotGuide(IVisualHandle handle)
        {
            return !(handle is GuideVisual);
        }

        private static bool IsVisible(EntityVisual visual)
        {
            return visual.Path.Visibility == System.Windows.Visibility.Visible;
        }

        #endregion Predicates

        #region Methods

        #region Snapping Actions

        /// <summary>
        /// Displacement is the target minus the dragged handle's current point: a handle at (10,5)
        /// dropped on (12,5) gives (2,0). Every entity joined at that handle is rebuilt scaled by
        /// this displacement, and the results replace the preview set.
        /// </summary>
        public void SnapHandleToPoint(Quaneren.Core.Geometry.Point2d point)
        {
            var displacement = point - _handleInstance.Handle.Point;

            var entities = HelperMethods.GetJoinedSources(_host, _handleInstance.Handle).ToArray().Select(s => HelperMethods.MakeScaledEntity(s.Entity, s.Handle, displacement));

            _previewManager.ReplaceSet(entities);
        }

        /// <summary>
        /// Converts a view position to pattern coordinates and moves the handle there without
        /// looking for snap targets.
        /// </summary>
        public void SnapHandleToPoint(System.Windows.Point point)
        {
            SnapHandleToPoint(_host.CanvasManager.GetPosition(point));
        }

        /// <summary>
        /// Picks the target in this order: the raw pointer position when snapping is off, else the
        /// nearest candidate handle within snapping range, else the nearest guide point, else the
        /// raw position.
        /// </summary>
        public Quaneren.Core.Geometry.Point2d GetTargetPoint(System.Windows.Point point)
        {
            if (Scheme == SnappingScheme.None)
            {
                return _host.CanvasManager.GetPosition(point);
            }

            var nearestHandle = GetNearestHandle(point);

            if (nearestHandle != null)
            {
                return nearestHandle.Point;
            }

            var nearestPoint = Behaviors.SnappingManager.GetNearestGuidePoint(_host, point);

            return nearestPoint ?? _host.CanvasManager.GetPosition(point);
        }

        public void SnapHandleToNearest(System.Windows.Point point)
        {
            SnapHandleToPoint(GetTargetPoint(point));
        }

        private static Quaneren.Core.Entities.Entity MakeTranslatedEntity(EntityVisual visual, Quaneren.Core.Geometry.Point2d displacement)
        {
            var clonedEntity = visual.Entity.Clone();

            var transform = new Quaneren.Core.Geometry.Transform2d();

            transform.Translate(displacement.X, displacement.Y);

            clonedEntity.Transform(transform);

            return clonedEntity;
        }

        /// <summary>
        /// Moves the whole entity: the dragged handle's displacement translates the entity, and
        /// neighbours joined at its start and end are scaled by the same amount. Nothing happens if
        /// the entity lacks a start or an end handle.
        /// </summary>
        public void SnapEntityToNearest(System.Windows.Point point)
        {
            var entityVisual = _handleInstance.Handle.Visual;

            var startHandle = entityVisual.Handles.FirstOrDefault(h => h.PointType == GeometryPointType.Start);
            var endHandle = entityVisual.Handles.LastOrDefault(h => h.PointType == GeometryPointType.End);

            if (startHandle == null || endHandle == null)
            {
                return;
            }

            var newPoint = GetTargetPoint(point);

            var displacement = newPoint - _handleInstance.Handle.Point;

            var startEntities = HelperMethods.GetJoinedSources(_host, startHandle);

            var endEntities = HelperMethods.GetJoinedSources(_host, endHandle);

            // The entity itself is filtered out of the joined sources because it is translated
            // below rather than scaled.
            var entities = startEntities
                .Concat(endEntities)
                .Where(s => s.Entity != entityVisual.Entity)
                .Select(s => HelperMethods.MakeScaledEntity(s.Entity, s.Handle, displacement))
                .ToList();

            entities.Add(MakeTranslatedEntity(entityVisual, displacement));

            _previewManager.ReplaceSet(entities);
        }

        #endregion Snapping Actions

        #region Snapping Control

        /// <summary>
        /// Returns the handles not to snap to for a scheme. For Entity, these are all handles of
        /// entities joined at either end, which SnapEntityToNearest reshapes as the drag moves.
        /// None and any other value throw, and Enable returns early for None before reaching this.
        /// </summary>
        private System.Collections.Generic.IEnumerable<IVisualHandle> GetImpracticalHandles(SnappingScheme scheme,
            EntityVisual visual)
        {
            switch (scheme)
            {
                case SnappingScheme.Handle:
                    return GeometryHandleSnappingRules.GetImpracticalHandles(visual, _handleInstance.Handle);
                case SnappingScheme.Entity:
                    var startHandle = visual.Handles.FirstOrDefault(h => h.PointType == GeometryPointType.Start);
                    var endHandle = visual.Handles.LastOrDefault(h => h.PointType == GeometryPointType.End);

                    if (startHandle == null || endHandle == null)
                    {
                        return new IVisualHandle[] { };
                    }

                    var startSources = HelperMethods.GetJoinedSources(_host, startHandle);

                    var endSources = HelperMethods.GetJoinedSources(_host, endHandle);

                    return startSources.Concat(endSources).SelectMany(s => s.Visual.Handles);
                default:
                    throw new System.ArgumentOutOfRangeException("scheme");
            }
        }

        /// <summary>
        /// Returns false and changes nothing when no handle is being dragged or the scheme is None.
        /// </summary>
        public bool Enable(SnappingScheme scheme)
        {
            if (_handleInstance.Handle == null)
            {
                return false;
            }

            if (scheme == SnappingScheme.None)
            {
                return false;
            }

            var visual = _handleInstance.Handle.Visual;

            var visibleVisuals = _host.Visuals.Interactable.Where<EntityVisual>(IsVisible);

            // Hides every handle of the visible interactable visuals except the dragged one.
            var handles = visibleVisuals.SelectMany(AllHandles).Where(NotHandleInstance).ToArray();

            foreach (var handle in handles)
            {
                handle.Hide();
            }

            // Candidates are the snappable handles minus the impractical ones, plus intersection
            // handles made for the dragged visual and the host's guides.
            _snappingHandles = handles.Where(CanSnap)
                .Except(GetImpracticalHandles(scheme, visual))
                .Concat(Behaviors.SnappingManager.MakeIntersectionHandles(_host, new[] { visual }))
                .Concat(_host.Guides).ToList().AsReadOnly();

            // Skips guides; each other candidate gets its display updated, and a SnappableHandle
            // also gets its shape added as an overlay, which Disable removes.
            foreach (var handle in _snappingHandles.Where(NotGuide))
            {
                handle.Hide();
                _host.CanvasManager.UpdateHandleDisplay(handle);

                var snappableHandle = handle as SnappableHandle;

                if (snappableHandle != null)
                {
                    _host.AddCanvasOverlay(snappableHandle.Shape);
                }
            }

            foreach (var entity in _host.Visuals.Interactable.Where<EntityVisual>(IsVisible))
            {
                entity.ShowHandles();
            }

            switch (scheme)
            {
                case SnappingScheme.Handle:
                    SnapHandleToNearest(_host.LastTrackedPosition);
                    break;
                case SnappingScheme.Entity:
                    SnapEntityToNearest(_host.LastTrackedPosition);
                    break;
                case SnappingScheme.None:
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("scheme");
            }

            // Scheme is stored last, so whenever it is not None, _snappingHandles is already set,
            // which Disable relies on.
            Scheme = scheme;

            return true;
        }

        public void Disable(bool restorePosition)
        {
            // Returning while snapping is off keeps the later loop from reading a null
            // _snappingHandles and makes repeated calls harmless.
            if (Scheme == SnappingScheme.None)
            {
                return;
            }

            Scheme = SnappingScheme.None;

            foreach (var entity in _host.Visuals.Interactable.Where<EntityVisual>(IsVisible))
            {
                entity.HideHandles(true);

                // ToArray copies the handles before they are shown or hidden; snapping handles are
                // hidden and all other handles are shown again.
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

            if (restorePosition)
            {
                if (_handleInstance.Handle != null)
                {
                    // Puts the dragged handle back under the last tracked pointer position without
                    // looking for snap targets.
                    SnapHandleToPoint(_host.LastTrackedPosition);
                }
            }

            foreach (var impracticalHandle in _snappingHandles.OfType<SnappableHandle>())
            {
                _host.RemoveCanvasOverlay(impracticalHandle.Shape);
            }

            _snappingHandles = null;
        }

        /// <summary>
        /// Measures distances in view coordinates against two tolerances. Candidates beyond the
        /// visibility range are hidden, except guides; those within it are shown, and the closest
        /// one within the snapping range is returned. With ranges 20 and 8, a handle 15 away is
        /// shown but not chosen, and one 5 away wins. On equal distances the earlier candidate is
        /// kept. Enable must have filled _snappingHandles first.
        /// </summary>
        public IVisualHandle GetNearestHandle(System.Windows.Point point)
        {
            IVisualHandle nearestHandle = null;
            var shortestDistance = double.PositiveInfinity;

            foreach (var handle in _snappingHandles)
            {
                var distance = point - _host.CanvasManager.GetViewPosition(handle.Point);

                if (distance.Length > _host.SnappingTolerances.Visibility)
                {
                    if (NotGuide(handle))
                    {
                        handle.Hide();
                    }

                    continue;
                }

                handle.Show();

                if (distance.Length > _host.SnappingTolerances.Snapping || distance.Length >= shortestDistance)
                {
                    continue;
                }

                nearestHandle = handle;
                shortestDistance = distance.Length;
            }

            return nearestHandle;
        }
        #endregion Snapping Control

        #endregion Methods
    }
}
