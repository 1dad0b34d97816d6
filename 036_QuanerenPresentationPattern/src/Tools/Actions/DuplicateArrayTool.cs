/*
 * Arranges copies of the selected entities in a grid of rows and columns, optionally fitted into a
 * target overall width and height. The property setters store each value in a field, clamp the
 * counts, refresh command availability and call RebuildVisualPreview. That method snapshots the
 * parameters and queues RebuildPreviewRenderDescriptions on the canvas, which draws translucent
 * transformed clones. Accept calls GenerateEntities and GetTransformedEntity, which apply the same
 * per-cell steps to copies of the entities and add them with a report. Field values are loaded
 * from the tool's settings in the constructor and written back in Cleanup. Selection changes and
 * finished commits reseed spacing and scale from the selection's bounds.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using SharpDX;
using SharpDX.Direct2D1;
using Point2d = Quaneren.Core.Geometry.Point2d;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Core.Editors.States;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class DuplicateArrayTool : EditingTool
    {
        #region Fields

        /// <summary>
        /// Upper bound the Rows and Columns setters apply with Math.Min, so 5000 is stored as 1000;
        /// only the upper end is clamped.
        /// </summary>
        private const int MaximumRowsOrColumns = 1000;

        /// <summary>
        /// Key of the preview group added to the canvas, non-null only while that group exists; a
        /// new object is made on each rebuild so removal targets exactly that group.
        /// </summary>
        private object _previewCollectionKey;
        /// <summary>
        /// Cloned preview descriptions, kept so that their transformed geometries and text elements
        /// can be disposed when the preview is cleared.
        /// </summary>
        private List<RenderDescription> _previewRenderDescriptions;
        /// <summary>
        /// Temporary visuals built from path entities of seamed selections; they are owned here and
        /// disposed in ClearPreviewRenderDescriptions.
        /// </summary>
        private List<EntityVisual> _pathVisuals;
        /// <summary>
        /// Working copies of the settings values; the properties read and write these, and Cleanup
        /// copies them back into Settings.
        /// </summary>
        private int _rows;
        private int _columns;
        private double _rowSpacing;
        private double _columnSpacing;
        private bool _isScaling;
        private bool _isMaintainingAspectRatio;
        /// <summary>
        /// Target overall width and height of the whole grid when scaling; GetScaleFactors divides
        /// them by the unscaled grid size.
        /// </summary>
        private double _scaledWidth;
        private double _scaledHeight;

        #endregion

        #region Constructors

        /// <summary>
        /// Installs clipboard, removal, corner-breaking and flip actions for the current selection,
        /// then loads the saved parameters before the first preview is built.
        /// </summary>
        public DuplicateArrayTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate?section=duplicate-array",
                EditingToolFlags.ChangePanelContent |
                EditingToolFlags.ChangePanelContentToThis |
                EditingToolFlags.AllowEntitySelection,
                int.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = GetSettings<DuplicateArrayToolSettings>(true);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));

            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // Fields are assigned directly rather than through the properties, so no change
            // notifications or preview rebuilds fire for each value; one rebuild happens at the
            // end.
            _rows = Settings.Rows;
            _columns = Settings.Columns;
            _rowSpacing = Settings.RowSpacing;
            _columnSpacing = Settings.ColumnSpacing;
            _isScaling = Settings.IsScaling;
            _isMaintainingAspectRatio = Settings.IsMaintainingAspectRatio;
            _scaledWidth = Settings.ScaleWidth;
            _scaledHeight = Settings.ScaleHeight;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            // Must follow the loads above: with a selection and the auto flags set, this replaces
            // the loaded spacing or scale with the selection's size before the preview is built
            // from them.
            ResetSpacingAndScaling();
            RebuildVisualPreview();
        }

        #endregion

        #region EditingTool Members

        /// <summary>
        /// Clearing goes through the canvas change queue, the same route the rebuild uses, so
        /// preview resources are released in the same place they are created.
        /// </summary>
        public override void Cleanup()
        {
            Canvas.RequestChanges(
                new LocalFunctionParameter(ClearPreviewRenderDescriptions));

            // Persists the current values so the next activation of the tool starts from them.
            Settings.Rows = _rows;
            Settings.Columns = _columns;
            Settings.RowSpacing = _rowSpacing;
            Settings.ColumnSpacing = _columnSpacing;
            Settings.IsScaling = _isScaling;
            Settings.ScaleWidth = _scaledWidth;
            Settings.ScaleHeight = _scaledHeight;
            Settings.IsMaintainingAspectRatio = _isMaintainingAspectRatio;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        public override string Name => Resources.DuplicateArrayTool;
        public override string Description => Resources.DuplicateArrayToolDescription;
        public override string ImageName => "DuplicateArray";

        public DuplicateArrayToolSettings Settings { get; }

        #endregion

        #region Selection

        /// <summary>
        /// Selection assistance only detects entities, using the selector tool's detection range,
        /// and does not pick interactive points.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() => new SelectionAssistantConfiguration
        {
            AssistantMode = SelectionAssistantMode.DetectionOnly,
            EntityDetectionRange = GetSettings<SelectorToolSettings>(true).EntityDetectionRange,
            DetectInteractivePoints = false
        };

        #endregion

        #region Preview / Parameters

        public int Rows
        {
            get => _rows;
            set
            {
                // Set raises PropertyChanged only when the clamped value differs; the warning and
                // Accept depend on the counts, because 0 rows, 0 columns or a 1x1 grid cannot be
                // accepted.
                Set(() => Rows, ref _rows, Math.Min(value, MaximumRowsOrColumns));
                RaisePropertyChanged(() => FitToAreaWarningVisibility);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        public int Columns
        {
            get => _columns;
            set
            {
                // Same clamping and refresh sequence as Rows.
                Set(() => Columns, ref _columns, Math.Min(value, MaximumRowsOrColumns));
                RaisePropertyChanged(() => FitToAreaWarningVisibility);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        public double RowSpacing
        {
            get => _rowSpacing;
            set
            {
                // Spacing is not clamped; it can be zero or negative and feeds straight into the
                // per-cell offsets.
                Set(() => RowSpacing, ref _rowSpacing, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        public double ColumnSpacing
        {
            get => _columnSpacing;
            set
            {
                Set(() => ColumnSpacing, ref _columnSpacing, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// X is the column spacing and Y the row spacing; with spacing (10, 5), the cell in row 2,
        /// column 3 is offset by (30, 10).
        /// </summary>
        public Point2d GridSpacing => new Point2d(_columnSpacing, _rowSpacing);

        public bool IsScaling
        {
            get => _isScaling;
            set
            {
                Set(() => IsScaling, ref _isScaling, value);
                RaisePropertyChanged(() => FitToAreaWarningVisibility);
                RebuildVisualPreview();
            }
        }

        public bool IsMaintainingAspectRatio
        {
            get => _isMaintainingAspectRatio;
            set
            {
                // Turning the option on snaps the scaled size back to the selection's own size, so
                // the kept ratio is the selection's ratio; turning it off leaves the values
                // unchanged.
                Set(() => IsMaintainingAspectRatio, ref _isMaintainingAspectRatio, value);

                if (value)
                {
                    ResetScaling();
                }
            }
        }

        /// <summary>
        /// Visible only while scaling is on, aspect ratio is not kept, and either rows differ from
        /// columns or the scaled size differs from the selection's size; a 2x3 grid scaled freely
        /// shows it.
        /// </summary>
        public Visibility FitToAreaWarningVisibility =>
            !_isScaling || _isMaintainingAspectRatio || ((_rows == _columns) && !CanResetScaling())
                ? Visibility.Collapsed
                : Visibility.Visible;

        public double ScaledWidth
        {
            get => _scaledWidth;
            set
            {
                // The ratio comes from the selection's bounds, not from the current scaled values;
                // for a 40x20 selection the ratio is 2, so setting the width to 100 sets the
                // height to 50.
                var spacing = GetSpacing(GetSelectedEntities<Entity>());
                var aspectRatio = spacing.X / spacing.Y;
                Set(() => ScaledWidth, ref _scaledWidth, value);

                if (_isMaintainingAspectRatio)
                {
                    Set(() => ScaledHeight, ref _scaledHeight, value / aspectRatio);
                }

                RaisePropertyChanged(() => FitToAreaWarningVisibility);
                ResetScalingCommand.RaiseCanExecuteChanged();
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        public double ScaledHeight
        {
            get => _scaledHeight;
            set
            {
                var spacing = GetSpacing(GetSelectedEntities<Entity>());
                // Inverse of the ratio used in ScaledWidth; for a 40x20 selection it is 0.5, so
                // setting the height to 50 sets the width to 100.
                var aspectRatio = spacing.Y / spacing.X;
                Set(() => ScaledHeight, ref _scaledHeight, value);

                if (_isMaintainingAspectRatio)
                {
                    Set(() => ScaledWidth, ref _scaledWidth, value / aspectRatio);
                }

                RaisePropertyChanged(() => FitToAreaWarningVisibility);
                ResetScalingCommand.RaiseCanExecuteChanged();
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// True when the layer's plotting tool drills or punches; a layer without a plotting tool
        /// gives false.
        /// </summary>
        private bool IsLayerOnDrillOrPunch(Quaneren.Core.Layer layer)
        {
            var plottingTool = GetPlottingTool(layer);

            if (plottingTool == null)
            {
                return false;
            }

            return plottingTool.ProcessType == ProcessType.Drill
                || plottingTool.ProcessType == ProcessType.Punch;
        }

        /// <summary>
        /// Returns the selection's overall size, which serves as default spacing and default scaled
        /// size.
        /// </summary>
        private Point2d GetSpacing(IEnumerable<Entity> entities)
        {
            // The sequence is materialized once because it is read twice, for the count and for
            // the bounds.
            var entityList = entities as List<Entity> ?? entities.ToList();

            if (entityList.Count == 1)
            {                
                if (entityList[0] is PointEntity point)
                {
                    // A lone rotated point on a drill or punch layer is measured as a square of
                    // its diameter, so a radius of 3 gives (6, 6).
                    if (point.Rotation != 0 && IsLayerOnDrillOrPunch(point.Layer))
                    {
                        return new Point2d(point.Radius * 2, point.Radius * 2);
                    }
                }
            }

            // Otherwise it is the size of the combined bounding box; with Min (0, 0) and Max (40,
            // 20) the result is (40, 20).
            var rectBounds = new RectangularBounds(entityList);
            return rectBounds.Max - rectBounds.Min;
        }

        /// <summary>
        /// With a selection, spacing and scale come either from the selection's size (auto flags)
        /// or from the saved settings; with no selection the fields are left as they are.
        /// </summary>
        private void ResetSpacingAndScaling()
        {
            if (GetSelectedEntities<Entity>().Any())
            {
                var spacing = GetSpacing(GetSelectedEntities<Entity>());

                if (Settings.AutoRowAndColumnSpacing)
                {
                    // Set bypasses the property setters, so no preview is rebuilt here; callers
                    // rebuild it afterwards, as the constructor does.
                    Set(() => RowSpacing, ref _rowSpacing, spacing.Y);
                    Set(() => ColumnSpacing, ref _columnSpacing, spacing.X);
                }
                else
                {
                    Set(() => RowSpacing, ref _rowSpacing, Settings.RowSpacing);
                    Set(() => ColumnSpacing, ref _columnSpacing, Settings.ColumnSpacing);
                }

                if (Settings.AutoScaling)
                {
                    Set(() => ScaledWidth, ref _scaledWidth, spacing.X);
                    Set(() => ScaledHeight, ref _scaledHeight, spacing.Y);
                }
                else
                {
                    Set(() => ScaledWidth, ref _scaledWidth, Settings.ScaleWidth);
                    Set(() => ScaledHeight, ref _scaledHeight, Settings.ScaleHeight);
                }
            }

            // Commands are refreshed even without a selection, because their can-execute results
            // depend on whether anything is selected.
            ResetSpacingCommand.RaiseCanExecuteChanged();
            ResetScalingCommand.RaiseCanExecuteChanged();
            AcceptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Factor = target size / unscaled grid size; 3 columns at spacing 40 make 120, so a scaled
        /// width of 60 gives 0.5.
        /// </summary>
        private Point2d? GetScaleFactors()
        {
            var width = _columnSpacing * _columns;
            var height = _rowSpacing * _rows;

            // Null when either grid dimension is under 0.001, including 0 rows or 0 columns;
            // callers then build unscaled cells.
            if (Math.Abs(width) < 0.001 || Math.Abs(height) < 0.001)
            {
                return null;
            }

            return new Point2d(_scaledWidth / width, _scaledHeight / height);
        }

        /// <summary>
        /// Each of the three parts nulls its field after releasing it, so calling this again does
        /// nothing.
        /// </summary>
        private void ClearPreviewRenderDescriptions()
        {
            if (_pathVisuals != null && _pathVisuals.Any())
            {
                _pathVisuals.ForEach(v => v.Dispose());
                _pathVisuals.Clear();
                _pathVisuals = null;
            }

            if (_previewCollectionKey != null)
            {
                Canvas.RemoveRenderDescriptions(_previewCollectionKey);
                _previewCollectionKey = null;
            }

            if (_previewRenderDescriptions != null)
            {
                foreach (var description in _previewRenderDescriptions)
                {
                    // Only transformed geometries and text elements are disposed; other element
                    // kinds are simply dropped.
                    switch (description.Element)
                    {
                        case GeometryElement {Geometry: TransformedGeometry transformedGeometry}:
                            transformedGeometry.Dispose();
                            break;
                        case TextElement textElement:
                            textElement.Dispose();
                            break;
                    }
                }

                _previewRenderDescriptions.Clear();
                _previewRenderDescriptions = null;
            }
        }

        /// <summary>
        /// Builds the preview matrix for one cell by the same sequence of steps that
        /// GetTransformedEntity applies to committed copies, so the preview matches the result.
        /// </summary>
        private Matrix3x2 GetTransformMatrix(DuplicateArrayToolCell data)
        {
            // The plain cell offset, e.g. row 1, column 2 at spacing (40, 20) gives (80, 20).
            var offset = new Vector2((float) (data.Column * data.Spacing.X), (float) (data.Row * data.Spacing.Y));

            if (!data.IsScaled)
            {
                return Matrix3x2.Translation(offset);
            }

            var entityBounds = data.Entity.GetBounds();
            // Half of this span is subtracted so the scaled grid is centred on the entity; an
            // entity 10 wide in 3 columns gives a width of 20 and a centre shift of 10.
            var width = (float) entityBounds.Width * (_columns - 1);
            var height = (float) entityBounds.Height * (_rows - 1);
            var offsetCenter = new Vector2(width / 2, height / 2);
            // SharpDX multiplies row vectors, so the factors apply left to right: shift to the
            // cell, move the bounds centre to the origin, scale, then move back.
            return
                Matrix3x2.Translation(offset - offsetCenter)
                * Matrix3x2.Translation(-entityBounds.Center.ToVector2())
                * Matrix3x2.Scaling(data.ScaleFactors.ToVector2())
                * Matrix3x2.Translation(entityBounds.Center.ToVector2());
        }

        /// <summary>
        /// Runs inside a canvas change, using parameters captured when RebuildVisualPreview queued
        /// it.
        /// </summary>
        private void RebuildPreviewRenderDescriptions(List<EntityVisual> visuals, List<EntityVisual> pathVisuals,
            int rows, int columns, Point2d spacing, bool isScaling, Point2d? scaleFactors)
        {
            ClearPreviewRenderDescriptions();

            // Nothing is drawn for 0 rows, 0 columns or 1x1, but the path visuals are still stored
            // so a later clear disposes them.
            if ((_rows == 0) || (_columns == 0) || ((_rows == 1) && (_columns == 1)))
            {
                _pathVisuals = pathVisuals;
                return;
            }

            // A concurrent bag, because the parallel loop adds clones from several threads at
            // once.
            var previewRenderDescriptions = new ConcurrentBag<RenderDescription>();
            Parallel.ForEach(visuals.Concat(pathVisuals), new ParallelOptions(), v =>
            {
                for (var row = 0; row < Math.Max(rows, 1); row++)
                {
                    for (var column = 0; column < Math.Max(columns, 1); column++)
                    {
                        // Unscaled, cell (0, 0) coincides with the original and is skipped; when
                        // scaling, the original position also moves, so it is drawn.
                        if (row == 0 && column == 0 && !isScaling)
                        {
                            continue;
                        }

                        var cellData = isScaling
                            ? new DuplicateArrayToolCell(v.Entity, row, column, spacing, scaleFactors.HasValue, scaleFactors)
                            : new DuplicateArrayToolCell(v.Entity, row, column, spacing, false, null);
                        var transformMatrix = GetTransformMatrix(cellData);

                        // Each clone keeps the source Z order and is drawn at PreviewOpacity.
                        foreach (var description in v.GetRenderDescriptions(EntityVisualBuildOptions.DynamicEntities))
                        {
                            var clone = RenderElement.CloneElement(description.Element, transformMatrix);
                            clone.Opacity = PreviewOpacity;
                            previewRenderDescriptions.Add(new RenderDescription(clone)
                            {
                                ZOrder = description.ZOrder
                            });
                        }

                        // Geometry points (except handles) and notch points are shown only in the
                        // unscaled preview.
                        if (!isScaling)
                        {
                            var descriptions = v.GeometryPoints
                                .Where(p => !EntityVisual.IsGeometryPointHandle(p))
                                .SelectMany(p => p.RenderDescriptions)
                                .Concat(v.NotchPoints.SelectMany(p => p.RenderDescriptions));

                            foreach (var description in descriptions)
                            {
                                var clone = RenderElement.CloneElement(description.Element, transformMatrix);
                                clone.Opacity = PreviewOpacity;

                                // The shape's transform is set to the source element's transform
                                // followed by the cell matrix, so the marker lands at the
                                // translated point.
                                if (clone is ShapeElement shapeElement)
                                {
                                    shapeElement.Transform =
                                        ((ShapeElement) description.Element).Transform * transformMatrix;
                                }

                                previewRenderDescriptions.Add(new RenderDescription(clone)
                                {
                                    ZOrder = description.ZOrder
                                });
                            }
                        }
                    }
                }
            });

            // A fresh key ties this group to its later removal in ClearPreviewRenderDescriptions.
            _previewCollectionKey = new object();
            Canvas.AddRenderDescriptions(previewRenderDescriptions, RenderDescriptionFlags.None, _previewCollectionKey);

            _previewRenderDescriptions = previewRenderDescriptions.ToList();
            _pathVisuals = pathVisuals;
        }

        /// <summary>
        /// Returns until the tool is initialized; otherwise it queues a rebuild or a clear on the
        /// canvas.
        /// </summary>
        protected override void RebuildVisualPreview()
        {
            if (!IsInitialized)
            {
                return;
            }

            // A preview is built only when it is switched on and at least one entity is selected;
            // otherwise any existing preview is cleared.
            if (IsShowingPreview && EntitySelectionStates.Any(p => p.Value))
            {
                var entities = GetSelectedEntities<Entity>().ToList();
                var visuals = entities.Where(e => EntityVisuals.ContainsKey(e))
                    .Select(e => EntityVisuals[e]).ToList();
                // Values are copied into locals so the queued callback uses the parameters as they
                // were at request time, even if properties change before it runs.
                var rows = _rows;
                var columns = _columns;
                var spacing = GridSpacing;
                var isScaling = _isScaling;
                var scaleFactors = GetScaleFactors();
                // Continuous entities with a seam get extra visuals built from their perimeter
                // path entities, shown with geometry points except handles, and these are
                // duplicated in the preview as well.
                var seamedEntities = entities.Where(e => e is ContinuousEntity { HasSeam: true }).Cast<ContinuousEntity>().ToList();
                var pathVisuals = new List<EntityVisual>();

                if (seamedEntities.Any())
                {
                    var results = seamedEntities.GetPathEntities(new PerimeterPathOptions());

                    foreach (var path in results.Path)
                    {
                        var pathVisual = new EntityVisual(Editor, SettingsSource.PatternEditorSettings,
                            EditingSource.ToolMap, path)
                        {
                            IsSelectedFlags = SelectionVisibilityFlags.GeometryPointsExceptHandles
                        };
                        pathVisuals.Add(pathVisual);
                    }
                }

                Canvas.RequestChanges(
                    new LocalFunctionParameter(() => RebuildPreviewRenderDescriptions(visuals, pathVisuals,
                        rows, columns, spacing, isScaling, scaleFactors)));
            }
            else
            {
                Canvas.RequestChanges(
                    new LocalFunctionParameter(ClearPreviewRenderDescriptions));
            }
        }
        /// <summary>
        /// Spacing and scale are reseeded from the new selection before the base class handles the
        /// change.
        /// </summary>
        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            ResetSpacingAndScaling();
            base.Editor_SelectedChanged(sender, e);
        }

        #endregion

        #region Commit

        /// <summary>
        /// Works on a copy, so the original entity is left untouched; the steps mirror
        /// GetTransformMatrix.
        /// </summary>
        private Entity GetTransformedEntity(DuplicateArrayToolCell data)
        {
            var entity = data.Entity.Copy();
            var transform = new Transform2d();
            var offset = new Point2d(data.Column * data.Spacing.X, data.Row * data.Spacing.Y);

            if (!data.IsScaled)
            {
                transform.Translate(offset);
            }
            else
            {
                var entityBounds = data.Entity.GetBounds();
                var width = entityBounds.Width * (_columns - 1);
                var height = entityBounds.Height * (_rows - 1);
                var offsetCenter = new Point2d(width / 2, height / 2);
                transform.Translate(offset - offsetCenter);
                transform.Translate(-entityBounds.Center);
                transform.Scale(data.ScaleFactors);
                transform.Translate(entityBounds.Center);
            }

            entity.Transform(transform);
            return entity;
        }

        /// <summary>
        /// Uses the same cell loops as the preview; 2 entities in a 3x4 grid give 2 × (12 − 1) = 22
        /// copies unscaled, or 24 when scaling. The bag is unordered.
        /// </summary>
        private IEnumerable<Entity> GenerateEntities()
        {
            var results = new ConcurrentBag<Entity>();

            var spacing = GridSpacing;
            var scaleFactors = GetScaleFactors();
            var entities = GetSelectedEntities<Entity>().ToList();
            var options = new ParallelOptions {MaxDegreeOfParallelism = Environment.ProcessorCount};

            Parallel.ForEach(entities, options, e =>
            {
                for (var row = 0; row < Math.Max(_rows, 1); row++)
                {
                    for (var column = 0; column < Math.Max(_columns, 1); column++)
                    {
                        if (row == 0 && column == 0 && !_isScaling)
                        {
                            continue;
                        }

                        var cellData = _isScaling
                            ? new DuplicateArrayToolCell(e, row, column, spacing, scaleFactors.HasValue, scaleFactors)
                            : new DuplicateArrayToolCell(e, row, column, spacing, false, null);
                        results.Add(GetTransformedEntity(cellData));
                    }
                }
            });

            return results;
        }

        /// <summary>
        /// Reseeds spacing and scale once a commit returns to the idle state while the tool stays
        /// open.
        /// </summary>
        protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            switch (e.CurrentState)
            {
                case Quaneren.Presentation.Core.Editors.States.None _ when e.PreviousState is Quaneren.Presentation.Core.Editors.States.CommittingChanges && !IsAutomaticallyClosing:
                    ResetSpacingAndScaling();
                    break;
            }
        }

        /// <summary>
        /// Returns without change when the checks fail or when no copies are generated.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }
	  
            var entities = GenerateEntities().ToReadOnly();

            if (entities.Count == 0)
            {
                return;
            }

            // The report captures the original selection before DeselectAllEntities empties it.
            var report = new DuplicateArrayToolReport(GetSelectedEntities<Entity>().ToReadOnly(), entities, this);
            
            DeselectAllEntities();
            AddEntities(entities, report);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Rejects a busy editor, an empty selection, 0 rows or columns, a 1x1 grid, and, when
        /// scaling, a scaled width or height under 0.001.
        /// </summary>
        protected override bool CanAccept()
        {
            if (IsBusy)
            {
                return false;
            }

            if (!GetSelectedEntities<Entity>().Any())
            {
                return false;
            }

            if ((_rows == 0) || (_columns == 0) || ((_rows == 1) && (_columns == 1)))
            {
                return false;
            }

            return !_isScaling || (Math.Abs(_scaledWidth) >= 0.001 && Math.Abs(_scaledHeight) >= 0.001);
        }

        /// <summary>
        /// Sets spacing to the selection's size; Set bypasses the setters, so the preview is
        /// rebuilt here.
        /// </summary>
        private void ResetSpacing()
        {
            var spacing = GetSpacing(GetSelectedEntities<Entity>());
            Set(() => RowSpacing, ref _rowSpacing, spacing.Y);
            Set(() => ColumnSpacing, ref _columnSpacing, spacing.X);
            AcceptCommand.RaiseCanExecuteChanged();
            RebuildVisualPreview();
        }

        /// <summary>
        /// True only when the grid spacing differs from the selection's size by more than 0.001 on
        /// either axis.
        /// </summary>
        private bool CanResetSpacing()
        {
            if (!GetSelectedEntities<Entity>().Any())
            {
                return false;
            }

            var entityListSpacing = GridSpacing;
            var selectionSpacing = GetSpacing(GetSelectedEntities<Entity>());
            return Math.Abs(entityListSpacing.X - selectionSpacing.X) > 0.001
                || Math.Abs(entityListSpacing.Y - selectionSpacing.Y) > 0.001;
        }

        private RelayCommand _resetSpacingCommand;
        /// <summary>
        /// Created on first use; WPF re-queries CanResetSpacing when RaiseCanExecuteChanged is
        /// called.
        /// </summary>
        public RelayCommand ResetSpacingCommand => _resetSpacingCommand ?? (_resetSpacingCommand =
            new RelayCommand(ResetSpacing, CanResetSpacing));

        /// <summary>
        /// The preview is rebuilt only when scaling, because the scaled size affects nothing
        /// otherwise.
        /// </summary>
        private void ResetScaling()
        {
            if (!CanResetScaling())
            {
                return;
            }

            var spacing = GetSpacing(GetSelectedEntities<Entity>());
            Set(() => ScaledWidth, ref _scaledWidth, spacing.X);
            Set(() => ScaledHeight, ref _scaledHeight, spacing.Y);

            if (_isScaling)
            {
                RebuildVisualPreview();
            }

            RaisePropertyChanged(() => FitToAreaWarningVisibility);
        }

        /// <summary>
        /// True only when the scaled width or height differs from the selection's size by at least
        /// 0.001.
        /// </summary>
        private bool CanResetScaling()
        {
            if (!GetSelectedEntities<Entity>().Any())
            {
                return false;
            }

            var spacing = GetSpacing(GetSelectedEntities<Entity>());
            return !(Math.Abs(_scaledWidth - spacing.X) < 0.001) || !(Math.Abs(_scaledHeight - spacing.Y) < 0.001);
        }

        private RelayCommand _resetScalingCommand;
        public RelayCommand ResetScalingCommand => _resetScalingCommand ?? (_resetScalingCommand =
            new RelayCommand(ResetScaling, CanResetScaling));

        #endregion

        #region EditorControl Members

        /// <summary>
        /// Help text for the Tab and Esc keys.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("Tab", Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Quaneren.Presentation.Pattern.Properties.Resources.ActivateSelectorHelpText);
        }

        #endregion
    }
}
