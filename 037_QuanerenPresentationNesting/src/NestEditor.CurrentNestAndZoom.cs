/*
 * Swaps nests in the project with undo and redo, switches which nest is shown, and handles zoom,
 * scroll, focus and the building of visuals for this editor. Each public operation wraps a private
 * action in UndoRedoManager.SingleAction or DualAction. The action changes Project, calls
 * UndoRedoManager.PreventExecutionFrom(this), and then passes a rebuild parameter to
 * Canvas.RequestChanges. The rebuild parameters read the per-nest dictionaries Copies, Materials,
 * Flaws, Backgrounds and SpatialGrids. Visual building also shares _sourceVisualMap,
 * _postBuildEventOperations and _visualBuildErrors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Actions;
using Quaneren.Presentation.Nesting.Data;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Nesting.Parameters;
using Quaneren.Presentation.Nesting.States;
using SharpDX;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Point = Quaneren.Core.Geometry.Point2d;
using Rectf = SharpDX.RectangleF;

namespace Quaneren.Presentation.Nesting
{
    public partial class NestEditor : Control, IEditor, INestEditor, IProjectBasedEditor, IResourceLifetimeManager, IView, IZoomableView
    {
        public event EventHandler AllNestsCompleted;

        /// <summary>
        /// Passed to DualAction as the first delegate of the pair. It puts the old nest back in the
        /// project, then asks the canvas to rebuild from the new nest's visuals toward the old
        /// nest. If the new nest has no built copy visuals, an empty CopyVisualDictionary for it is
        /// used instead.
        /// </summary>
        private void UndoReplaceNestWithMixedChanges(ReplaceMixedNestData data)
        {
            this.Project.ReplaceNest(data.NewNest, data.OldNest);
            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon();
            UndoRedoManager.PreventExecutionFrom(this);
            // Without this fallback, undoing before the new nest's visuals exist would have no
            // dictionary to hand to the rebuild.
            if (!Copies.TryGetValue(data.NewNest, out CopyVisualDictionary currentCopies))
                currentCopies = new CopyVisualDictionary(data.NewNest);
            var parameter = new RebuildVisualsWithMixedChanges(GetVisualBuildingDependencies(), currentCopies, data.NewNest,
                data.OldNest, data.ChangedCopies, data.SelectionAction);
            Canvas.RequestChanges(parameter);
        }

        public void ReplaceNestWithMixedChanges(Nest oldNest, Nest newNest, ReadOnlyCollection<Copy> changedCopies,
            OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.SelectNew)
        {
            // Bundles both nests, the changed copies and the selection action, so the same data
            // can drive both directions of the pair.
            var data = new ReplaceMixedNestData(oldNest, newNest, changedCopies, selectionAction);
            UndoRedoManager.DualAction(data, UndoReplaceNestWithMixedChanges, ReplaceNestWithMixedChanges, report);
        }

        /// <summary>
        /// Each dictionary entry maps an outgoing nest (key) to its replacement (value). Visuals
        /// are gathered from the keys because those are the nests currently drawn.
        /// </summary>
        private void ReplaceNestsWithMixedChanges(ReplaceMixedNestsData data)
        {
            foreach (var newNest in data.Nests)
                Project.ReplaceNest(newNest.Key, newNest.Value);
            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon();
            UndoRedoManager.PreventExecutionFrom(this);
            var copiesByNest = new NestCopyVisualDictionary();
            // There is no TryGetValue fallback here, so every key nest must already have an entry
            // in Copies.
            foreach (var nest in data.Nests.Keys) copiesByNest.Add(nest, Copies[nest]);
            var parameter = new RebuildVisualsInManyNestsWithMixedChanges(GetVisualBuildingDependencies(), copiesByNest,
                data.Nests.Keys.ToList(), data.Nests.Values.ToList(), data.ChangedCopies, data.SelectionAction);
            Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// Mirror of ReplaceNestsWithMixedChanges(ReplaceMixedNestsData). Each pair is replaced
        /// value to key, visuals are read from the values, and the old and new lists are swapped in
        /// the rebuild parameter.
        /// </summary>
        private void UndoReplaceNestsWithMixedChanges(ReplaceMixedNestsData data)
        {
            foreach (var newNest in data.Nests)
                Project.ReplaceNest(newNest.Value, newNest.Key);
            ProjectEditor?.UpdatePatternPerimeterFills();
            ProjectEditor?.UpdatePatternFlipIcon();
            UndoRedoManager.PreventExecutionFrom(this);
            var copiesByNest = new NestCopyVisualDictionary();
            foreach (var nest in data.Nests.Values) copiesByNest.Add(nest, Copies[nest]);
            var parameter = new RebuildVisualsInManyNestsWithMixedChanges(GetVisualBuildingDependencies(), copiesByNest,
                data.Nests.Values.ToList(), data.Nests.Keys.ToList(), data.ChangedCopies, data.SelectionAction);
            Canvas.RequestChanges(parameter);
        }

        public void ReplaceNestsWithMixedChanges(IReadOnlyDictionary<Nest, Nest> nests, IReadOnlyCollection<Copy> changedCopies, OperationReport report, 
            NewItemSelectionAction selectionAction = NewItemSelectionAction.SelectNew)
        {
            var data = new ReplaceMixedNestsData(nests, changedCopies, selectionAction);
            UndoRedoManager.DualAction(data, this.UndoReplaceNestsWithMixedChanges, this.ReplaceNestsWithMixedChanges, report);
        }

        /// <summary>
        /// Flaw visuals are looked up under oldNest because the canvas still holds them keyed by
        /// the outgoing nest. The rebuild re-keys them to newNest.
        /// </summary>
        private void ReplaceFlaws(Nest oldNest, Nest newNest)
        {
            this.Project.ReplaceNest(oldNest, newNest);
            UndoRedoManager.PreventExecutionFrom(this);
            var parameter = new RebuildFlawVisuals(GetVisualBuildingDependencies(), Materials[oldNest], Flaws[oldNest],
                Copies[oldNest], oldNest, newNest);
            Canvas.RequestChanges(parameter);
        }

        public void ReplaceFlaws(Nest oldNest, Nest newNest, OperationReport report)
        {
            // Silently ignored while nest properties may not change, so no undo entry is recorded.
            if (!CanChangeNestProperties) return;
            this.UndoRedoManager.SingleAction(oldNest, newNest, this.ReplaceFlaws, report);
        }

        public void RebuildBackground(Nest nest)
        {
            // A nest with no background entry yet is skipped rather than rebuilt.
            if (!Backgrounds.TryGetValue(nest, out var image)) return;
            UndoRedoManager.PreventExecutionFrom(this);
            var parameter = new RebuildBackgroundImage(GetVisualBuildingDependencies(), nest, image);
            Canvas.RequestChanges(parameter);
        }

        public void ChangeCurrentVisuals(Nest nest)
        {
            // All five per-nest dictionaries are indexed below. Copies is used as the marker that
            // the nest's build has finished.
            if (!Copies.ContainsKey(nest))
                throw new InvalidOperationException("The nest editor does not yet contain this nest, it could still be building.");
            UndoRedoManager.PreventExecutionFrom(this);
            var parameter = new ChangeVisuals(GetVisualBuildingDependencies(), nest, Backgrounds[nest], Materials[nest], Copies[nest], Flaws[nest]);
            Canvas.RequestChanges(parameter);
        }

        private void ChangeCurrentNestAction(Nest nest)
        {
            // The project's current nest is set before the visual swap, so the rebuild sees the
            // new current nest.
            this.Project.CurrentNest = nest;
            ChangeCurrentVisuals(nest);
        }

        public void ChangeCurrentNest(Nest nest)
        {
            var originalNest = this.Project.CurrentNest;
            // Returns early when the current nest References the requested one, which avoids an
            // empty undo step.
            if (originalNest.References(nest)) return;
            this.UndoRedoManager.SingleAction(originalNest, nest, ChangeCurrentNestAction, new ChangeCurrentNestReport(originalNest, nest));
            ProjectEditor?.UpdatePatternFlipIcon();
        }

        private void ChangeNestNumber(int number)
        {
            this.Project.CurrentNestNumber = number;
            ChangeCurrentVisuals(Project.CurrentNest);
            // Statistics are refreshed only when a statistics sink exists and the current nest
            // already has a spatial grid.
            if (CanvasStatistics != null && this.Project.CurrentNest != null
                && this.SpatialGrids.ContainsKey(this.Project.CurrentNest))
            {
                this.CanvasStatistics.MaximumSpatialGridDepth = this.SpatialGrids[this.Project.CurrentNest].MaximumDepth;
                this.CanvasStatistics.SpatialGridCount = this.SpatialGrids[this.Project.CurrentNest].AllGrids.Count();
            }
            ProjectEditor?.UpdatePatternFlipIcon();
        }

        /// <summary>
        /// Nest numbers start at 1. For example, at nest 2 of 3 this records the step 2 → 3. On the
        /// last nest for the current material it throws instead.
        /// </summary>
        public void NextNest()
        {
            if (this.Project.IsLastNestOnCurrentMaterial)
                throw new InvalidOperationException("Can not go to the next nest. Add a new blank nest first.");
            var number = this.Project.CurrentNestNumber + 1;
            var report = new NextNestReport(Project, Project.CurrentNestNumber, number);
            this.UndoRedoManager.SingleAction(this.Project.CurrentNestNumber, number, ChangeNestNumber, report);
        }

        public void PreviousNest()
        {
            // At nest 1 there is no previous nest. From nest 3 the step recorded is 3 → 2.
            if (this.Project.CurrentNestNumber <= 1)
                throw new InvalidOperationException("Can not go to the previous nest. Already at the first nest.");
            var number = this.Project.CurrentNestNumber - 1;
            var report = new PreviousNestReport(Project, Project.CurrentNestNumber, number);
            this.UndoRedoManager.SingleAction(this.Project.CurrentNestNumber, number, ChangeNestNumber, report);
        }

        public void SynchronizePatternChanges(ReplacePatternChanges changes)
        {
            // When there is nothing to rebuild, ChangesCompleted is raised straight away.
            // Listeners waiting for the end of a rebuild are still notified.
            if (!changes.HasChanges)
            {
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs());
                return;
            }
     
            UndoRedoManager.PreventExecutionFrom(this);
            var parameter = new RebuildVisualsInManyNests(GetVisualBuildingDependencies(), Copies, changes.Copies, changes.Nests);
            Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// If the nest has a hide perimeter, the canvas bounds are first narrowed to its bounding
        /// box. The first call only switches the orientation to Center. ZoomAll runs only on a
        /// later call, once Center is already active.
        /// </summary>
        private void ZoomAllOnZoomable()
        {
            if (CurrentNest.HidePerimeter != null
                    && CurrentNest.HidePerimeter.Any())
            {
                Canvas.Bounds = CurrentNest.HidePerimeter.GetBounds().ToRectangleF();
            }
            
            // if we are in orientation 0 (normal orientation), else we switch to 0 or fit in the window
            if (Canvas.ZoomOrientation != ZoomOrientation.Center)
                Canvas.ZoomOrientation = ZoomOrientation.Center;
            else
                Canvas.ZoomAll();
        }

        /// <summary>
        /// Same two-step behaviour as the zoomable view, but with FitToHeight. Bounds start at the
        /// origin and reach the far corner of the nest, plus one unit in Y. Example: a nest with
        /// Min (2,3), width 10 and height 5 gives Rect(0, 0, 12, 9).
        /// </summary>
        private void ZoomAllOnScrollable()
        {
            if (CurrentNest.HidePerimeter != null
                    && CurrentNest.HidePerimeter.Any())
            {
                var nestBounds = GetNestBounds(CurrentNest);

                var hidetBounds = new Rect(
                    0, 
                    0, 
                    nestBounds.Min.X + nestBounds.Width, 
                    nestBounds.Min.Y + nestBounds.Height + 1);
                
                Canvas.Bounds = hidetBounds.ToRectangleF();
            }

            if (Canvas.ZoomOrientation != ZoomOrientation.FitToHeight)
                Canvas.ZoomOrientation = ZoomOrientation.FitToHeight;
            else
                Canvas.ZoomAll();
        }

        public void ZoomAll()
        {
            // Does nothing without a canvas or a current nest. A view mode other than the two
            // handled below throws.
            if (!this.CanZoomAll()) return;
            switch (ViewMode)
            {
                case NestEditorViewMode.Zoomable:
                    ZoomAllOnZoomable();
                    break;
                case NestEditorViewMode.Scrollable:
                    ZoomAllOnScrollable();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public bool CanZoomAll()
        {
            return Canvas != null && CurrentNest != null;
        }

        /// <summary>
        /// Unions the bounds of every real or virtual selected copy, then zooms the canvas to that
        /// box. Rulers are rebuilt afterwards to match the new view.
        /// </summary>
        public void ZoomSelected()
        {
            if (!this.CanZoomSelected()) return;
            // Aggregate without a seed needs at least one element. CanZoomSelected guarantees this
            // by requiring a count above zero.
            var len1 = this.CurrentCopies.GetRealOrVirtualSelected()
                .Select(c => c.GetBounds()).Aggregate((b1, b2) => b1.Combine(b2)).ToRectangleF();
            this.Canvas.ZoomTo(len1);
            RebuildRulers();
        }

        public bool CanZoomSelected()
        {
            // Zoom to selection is offered only in the zoomable view mode.
            return Canvas != null && this.CurrentCopies.GetRealOrVirtualSelected().Count > 0 && ViewMode == NestEditorViewMode.Zoomable;
        }

        public void ZoomToPattern()
        {
            if (!this.CanZoomToPattern()) return;
            // The list holds one source pattern per selected copy, so a pattern with several
            // selected copies appears more than once.
            this.ProjectEditor.ZoomTo(this.CurrentCopies.GetRealOrVirtualSelected().Select(c => c.Source).ToList());
        }

        public bool CanZoomToPattern()
        {
            return Canvas != null && ProjectEditor != null && CurrentCopies.GetRealOrVirtualSelected().Count > 0;
        }

        /// <summary>
        /// Selects every copy of the pattern on the current nest, then zooms to them when zooming
        /// is allowed. In the scrollable mode only the selection happens.
        /// </summary>
        public void ZoomToCopiesOf(Pattern pattern)
        {
            var copiesOfPattern = CurrentCopies.Where(c => c.Key.Source == pattern).Select(c => c.Key).ToList().AsReadOnly();
            if (!copiesOfPattern.Any()) return;
            // The selection is reissued only if it differs from "exactly the copies of this
            // pattern". That is, some copy of the pattern is unselected, or some selected copy
            // belongs to another pattern.
            if (copiesOfPattern.Any(c => !CurrentCopies[c].IsSelected) || CurrentCopies.Selected.Any(c => c.Source != pattern))
            {
                var report = SelectCopiesReport.SelectCopies(copiesOfPattern);
                SelectCopies(copiesOfPattern, report);
            }
            if (CanZoomSelected())
                ZoomSelected();
        }

        /// <summary>
        /// Only the scrollable mode scrolls. The value moves up by LargeChange and is clamped.
        /// Example: Value 80, LargeChange 30, Maximum 100 gives 100.
        /// </summary>
        public void ScrollCanvasLeft()
        {
            if (ViewMode == NestEditorViewMode.Zoomable) return;
            var maximum = HorizontalScrollBar.Maximum;
            var value = HorizontalScrollBar.Value + HorizontalScrollBar.LargeChange;
            HorizontalScrollBar.Value = Math.Min(maximum, value);
        }

        /// <summary>
        /// Moves the value down by LargeChange and clamps it. Example: Value 20, LargeChange 30,
        /// Minimum 0 gives 0.
        /// </summary>
        public void ScrollCanvasRight()
        {
            if (ViewMode == NestEditorViewMode.Zoomable) return;
            var minimum = HorizontalScrollBar.Minimum;
            var value = HorizontalScrollBar.Value - HorizontalScrollBar.LargeChange;
            HorizontalScrollBar.Value = Math.Max(minimum, value);
        }

        public event EventHandler VirtuallySelectedCleared;
        public void OnVirtuallySelectedCleared()
        {
            this.VirtuallySelectedCleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True while any queued post-build operation is an overlap check or an out-of-bounds
        /// check.
        /// </summary>
        public bool IsCheckingBounds => this._postBuildEventOperations.Any(o => o is ShowCopiesOverlapping || o is ShowCopiesOutOfBounds);

        /// <summary>
        /// Duplicate operations, by Contains equality, are ignored. After an add,
        /// OnBoundsCheckingChanged fires whatever kind of operation was added.
        /// </summary>
        public void ExecuteAfterBuildEvents(IPostBuildEventOperation operation)
        {
            if (this._postBuildEventOperations.Contains(operation)) return;
            this._postBuildEventOperations.Add(operation);
            OnBoundsCheckingChanged();
        }

        private void View_MouseLeave(object sender, MouseEventArgs e)
        {
            this.CopyInfoTipView.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// If Shift is already held when focus arrives and the editor is idle, it goes straight
        /// into multi-copy selection, without waiting for a new key press.
        /// </summary>
        private void View_GotKeyboardFocus(object sender, EventArgs e)
        {
            SetFocusState(true);
            if ((Keyboard.IsKeyDown(Key.LeftShift)
                || Keyboard.IsKeyDown(Key.RightShift)) && this.CurrentState is Core.Editors.States.None)
            {
                this.CurrentState = new SelectingMultipleCopies();
            }
        }

        private void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetFocusState(false);
            // Cancelable states are cancelled. Any other state falls back to None only if it
            // allows that on focus loss.
            if (this.CurrentState is CancelableState cs)
                cs.Cancel();
            else if (this.CurrentState.AllowStateToChangeOnLostKeyboardFocus)
                this.CurrentState = new Core.Editors.States.None();
        }

        private void Canvas_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a resource lifetime manager the handler stays subscribed, so a later Loaded
            // event can try again.
            if (ResourceLifetimeManager == null) return;
            var view = (Core.Rendering.Canvas)sender;
            // Unsubscribing here means the render thread is started only once per canvas.
            view.Loaded -= this.Canvas_Loaded;
            // The editor enters the Rebuilding state before the render thread starts its initial
            // build.
            CurrentState = new Rebuilding();
            UndoRedoManager.PreventExecutionFrom(this);
            var parameters = new InitialRequestedParameter(ProjectDefinition, NestDataQuerySource, ResourceLifetimeManager, 
                PresentationSettingsSource, ProjectorSettingsSource, ShowPlacementGroups, GetNestedBorderLines(), ShowBiteLine);
            view.StartRenderThread(View.ActualWidth, View.ActualHeight, parameters);
        }

        /// <summary>
        /// The concurrent bag accepts adds from several threads.
        /// </summary>
        public void QueueVisualBuildError(string error) => _visualBuildErrors.Add(error);

        /// <summary>
        /// Writes the queued errors to the common log folder under the input's bare file name plus
        /// ".log". For example, "jobs/plate.nst" becomes "plate.nst.log". The bag is then replaced
        /// to clear it. Nothing is written when no errors are queued.
        /// </summary>
        public void WriteVisualBuildErrorsToLogFile(string fileName)
        {
            if (!_visualBuildErrors.Any()) return;
            var fi = new FileInfo(fileName);
            Logger.LogNonVolatileErrors(Path.Combine(Constants.QuanerenCommonLogPath, fi.Name + ".log"), _visualBuildErrors.ToArray());
            this._visualBuildErrors = new ConcurrentBag<string>();
        }

        public VisualSnapshot GetVisualSnapshot() => new NestEditorVisualSnapshot(this);

        private BackgroundVisual BuildBackgroundVisual(Nest nest, IResourceLifetimeManager lifetimeManager)
        {
            // With no image or no bitmap, the visual gets a null bitmap and a default rectangle.
            var image = this.NestImageProvider.GetNestImage(nest);
            Rectf imageBounds = default;
            Bitmap bitmap = null;
            if (image != null)
            {
                bitmap = image.Source.ProvideImage();
                if (bitmap != null)
                    imageBounds = new RectangularBounds(Point.Zero, new Point(bitmap.Width, bitmap.Height))
                        .Transform(image.Transform)
                        .ToRectangleF();
            }
            return new BackgroundVisual(bitmap, imageBounds, lifetimeManager, ProjectRenderingZOrders.BackgroundImage, ProjectRenderingGroups.Images);
        }

        /// <summary>
        /// Builds one visual per copy. The result is partial if cancellation is requested midway.
        /// With no isSelectedFunc, every visual starts unselected.
        /// </summary>
        private CopyVisualDictionary GenerateVisuals(VisualBuildingDependencies buildingDependencies, Nest nest, ICollection<Copy> copies, 
            CancellationToken cancellationToken, Func<Copy, bool> isSelectedFunc = null)
        {
            var visuals = new List<CopyVisual>(copies.Count);
            foreach (var copy in copies)
            {
                if (cancellationToken.IsCancellationRequested) break;
                CopyVisual visual;
                // _sourceVisualMap lists every visual built for a source pattern, keyed by its
                // PersistentId. After the first visual of a source, later visuals are constructed
                // with that first visual passed in.
                if (_sourceVisualMap.ContainsKey(copy.Source.PersistentId) && _sourceVisualMap[copy.Source.PersistentId].Count > 0)
                {
                    visual = new CopyVisual(this, buildingDependencies, nest, copy, _sourceVisualMap[copy.Source.PersistentId].First(), isSelectedFunc?.Invoke(copy) ?? false, false);
                }
                else
                {
                    visual = new CopyVisual(this, buildingDependencies, nest, copy, isSelectedFunc?.Invoke(copy) ?? false, false);
                    if (!_sourceVisualMap.ContainsKey(copy.Source.PersistentId))
                        _sourceVisualMap.Add(copy.Source.PersistentId, new List<CopyVisual>());
                }
                visuals.Add(visual);
                // Every new visual is recorded, including the first for a source, so later copies
                // of that source find it.
                _sourceVisualMap[copy.Source.PersistentId].Add(visual);
            }
            return new CopyVisualDictionary(nest, visuals);
        }

        private FlawVisualDictionary GenerateFlawVisuals(Nest nest)
        {
            // Builds one flaw visual for each flaw of the nest's material.
            var visuals = new FlawVisualDictionary(nest);
            foreach (var flaw in nest.Material.Flaws)
            {
                visuals.Add(flaw, new FlawVisual(this, nest, flaw));
            }
            return visuals;
        }
        /// <summary>
        /// Returns an empty grid when there are no copies or the bounds are empty. Otherwise copies
        /// are placed by their own bounds, using the fixed size and integer arguments below.
        /// </summary>
        private static SpatialGrid<Copy> BuildSpatialGrid(CopyVisualDictionary visuals, RectangularBounds bounds)
        {
            var ownedByGridItems = visuals.Keys.ToList();
            if (ownedByGridItems.Count == 0 || bounds.IsEmpty)
                return new SpatialGrid<Copy>();
            return new SpatialGrid<Copy>(bounds, ownedByGridItems, c => c.GetBounds(), new global::System.Windows.Size(0.0195, 0.0195), 5);
        }
    }
}
